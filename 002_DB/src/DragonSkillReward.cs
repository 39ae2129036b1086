/*
 * Holds inspector references for one reward row's icon, name and value labels.
 */
using UnityEngine;

public class DragonSkillReward : MonoBehaviour
{
    public UITexture iconTextrue;
    public UILabel contentLabel;
    public UILabel valueLabel;

}
