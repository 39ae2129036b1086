/*
 * Holds inspector references for one requirement row: its icon, its text, and the met, unmet and
 * get-more markers.
 */
using UnityEngine;

public class DragonSkillRequire : MonoBehaviour
{
    public UITexture iconTexture;
    public UILabel contentLabel;
    public GameObject confirmGameobjcet;
    public GameObject unconfirmGameobject;
    public GameObject getmoreGameobject;
}
