/*
 * Fills one stat row: the name string goes into mProduction, and production and level go into
 * mCapacity and mLevel, both thousands-formatted.
 */
using UnityEngine;

public class BuildInfoResourceStatItem : MonoBehaviour {

    public UILabel mLevel;
    public UILabel mProduction;
    public UILabel mCapacity;

    public void SetDetails(string name, int production, int level)
    {
        mProduction.text = name;

        mCapacity.text = Utils.FormatThousands(production.ToString());
        mLevel.text = Utils.FormatThousands(level.ToString());
    }
}
