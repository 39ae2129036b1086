/*
 * Shows one troop type: the portrait comes from the unit's Image under the unit portrait path, the
 * name from the "<ID>_name" key, plus the count; Clear releases the portrait texture.
 */
using UnityEngine;

public class AllianceRallyTroopItem : MonoBehaviour
{
    const string TEXTURE_PATH_PRE = "Texture/Unit/portrait_unit_";
    public UILabel troopsName;
    public UITexture icon;
    public UILabel troopCount;
    public void SetTroopInfo(Unit_StatisticsInfo unit, int count)
    {
        BuilderFactory.Instance.HandyBuild(icon, string.Format("{0}{1}",TEXTURE_PATH_PRE,unit.Image));
        troopsName.text = I2.Loc.ScriptLocalization.Get(string.Format("{0}{1}", unit.ID, "_name"), false);
        troopCount.text = count.ToString();
    }

    public void Clear()
    {
        BuilderFactory.Instance.Release(icon);
    }

}
