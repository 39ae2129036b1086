/*
 * Draws one side of a rally: a name, a member count and up to six portrait frames. Callers fill
 * the static param and pass it to Setup. Frame 0 shows the owner's portrait. The following filled
 * frames show an attacker or defender placeholder, or the owner's icon again for FALLEN_KNIGHT.
 * Frames past the member count are shown empty when joinable and hidden otherwise. The colon
 * object shows when there are more members than frames, or when all six are full and the rally is
 * joinable.
 */
using UnityEngine;

public class AllianceWar_MainDlg_RallyList : MonoBehaviour
{
    /// <summary>
    /// 显示进攻方行军图标 
    /// </summary>
    public const int RALLY_LIST_ATTACKER_PORTRAIT_INDEX = -1;

    /// <summary>
    /// 显示防守方行军图标 
    /// </summary>
    public const int RALLY_LIST_DEFENDER_PORTRAIT_INDEX = -2;

    /// <summary>
    /// Input for Setup. The single static instance param is shared by every caller, so a field one
    /// caller does not set keeps the last caller's value.
    /// </summary>
    public class Params
    {
        public enum RallyListType
        {
            MEMBER,
            BOSS,
            FORTRESS,
            FALLEN_KNIGHT,
        }
        
        public RallyListType rallyType;
        public string bossIcon = string.Empty;
        public bool isAttack;
        public bool canJoin;
        public string ownerName;
        public int ownerPortrait;
        public int memberCount;
    }

    [System.Serializable]
    protected class Panel
    {
        /// <summary>
        /// 排头兵头像个数 
        /// </summary>
        public const int PORTRAIT_COUNT = 6;

        public UILabel targetName;
        public UILabel totalCount;
        public Transform colon;
        public UITexture[] portraits;
    }

    [SerializeField]
    private Panel panel;

    /// <summary>
    /// Shared by every rally list and slot; each caller overwrites the fields it needs and then
    /// passes it to Setup.
    /// </summary>
    public static Params param = new Params();

    public void Setup(Params param)
    {
        panel.targetName.text = param.ownerName;
        panel.totalCount.text = param.memberCount.ToString();
        // With zero members, frame 0 gets no owner portrait and is instead blanked or hidden by
        // the count checks below.
        if (param.memberCount > 0)
        {
            BuildPortrait(panel.portraits[0], param.ownerPortrait);
        }

        //这边的集结目标是怪兽 or 联盟要塞,则其他后续小头像都显示角色自己的头像 
        if (param.rallyType != Params.RallyListType.FALLEN_KNIGHT)
        {
            // Fills frames 1 to memberCount−1, capped at the array length, so 4 members fill
            // frames 1 to 3 with the placeholder.
            for (int i = 1; i < param.memberCount && i < panel.portraits.Length; i++)
            {
                panel.portraits[i].gameObject.SetActive(true);
                BuildPortrait(panel.portraits[i], param.isAttack ? RALLY_LIST_ATTACKER_PORTRAIT_INDEX : RALLY_LIST_DEFENDER_PORTRAIT_INDEX);
            }
        }
        else  //这边是一个堕落骑士行军过来集结其他玩家来攻打, 则其他后续小头像都显示发起人的头像 
        {
            for (int i = 1; i < param.memberCount && i < panel.portraits.Length; i++)
            {
                panel.portraits[i].gameObject.SetActive(true);
                BuildPortrait(panel.portraits[i], param.ownerPortrait);
            }
        }

        // Six is the frame count. With fewer members, the remaining frames become blank join slots
        // when canJoin is set or are hidden otherwise, and the colon hides. With exactly six,
        // frame 5 shows; if joinable, its portrait is blanked and the colon shows. With more than
        // six, every frame stays filled and the colon shows.
        if (param.memberCount < 6)
        {
            if (param.canJoin)
            {
                for (int i = param.memberCount; i < panel.portraits.Length; i++)
                {
                    panel.portraits[i].gameObject.SetActive(true);
                    panel.portraits[i].mainTexture = null;
                }
            }
            else
            {
                for (int i = param.memberCount; i < panel.portraits.Length; i++)
                {
                    panel.portraits[i].gameObject.SetActive(false);
                }
            }

            panel.colon.gameObject.SetActive(false);
        }
        else if (param.memberCount == 6)
        {
            panel.portraits[5].gameObject.SetActive(true);

            if (param.canJoin)
            {
                panel.portraits[5].mainTexture = null;
                panel.colon.gameObject.SetActive(true);
            }
            else
            {
                panel.colon.gameObject.SetActive(false);
            }
        }
        else
        {
            panel.colon.gameObject.SetActive(true);
        }

        // Runs last, so boss rallies always end with frame 0 built from bossIcon, whatever the
        // count branches did.
        if (param.rallyType == Params.RallyListType.BOSS)
        {
            BuilderFactory.Instance.HandyBuild(panel.portraits[0], param.bossIcon, null);
        }
    }

    /// <summary>
    /// -2 and -1 select the fixed defender and attacker icons. Any other value is appended to the
    /// path as a portrait number, so 7 gives player_portrait_icon_7.
    /// </summary>
    void BuildPortrait(UIWidget widget, int iconIndex)
    {
        if (iconIndex == RALLY_LIST_DEFENDER_PORTRAIT_INDEX)
        {
            BuilderFactory.Instance.HandyBuild(widget, "Texture/Hero/Portrait_Icon/player_portrait_icon_defender", null);
        }
        else if (iconIndex == RALLY_LIST_ATTACKER_PORTRAIT_INDEX)
        {
            BuilderFactory.Instance.HandyBuild(widget, "Texture/Hero/Portrait_Icon/player_portrait_icon_attacker", null);
        }
        else
        {
            BuilderFactory.Instance.HandyBuild(widget, string.Format("Texture/Hero/Portrait_Icon/player_portrait_icon_{0}", iconIndex), null);
        }
    }

    /// <summary>
    /// Passes every frame to BuilderFactory.Release when the list is disabled, whether or not it
    /// was built.
    /// </summary>
    public void OnDisable()
    {
        for (int i = 0; i < panel.portraits.Length; ++i)
        {
            BuilderFactory.Instance.Release(panel.portraits[i]);
        }
    }

    /// <summary>
    /// Editor reset: finds Name, MemberIcon/MemberCount, MoreMember and Portrait_0 to Portrait_5 by
    /// path. It builds a new array of PORTRAIT_COUNT frames and clears their textures; a missing
    /// child throws on .gameObject.
    /// </summary>
    public void Reset()
    {
        GameObject obj = null;

        // name.
        obj = transform.Find("Name").gameObject;
        panel.targetName = obj.GetComponent<UILabel>();

        // total count.
        obj = transform.Find("MemberIcon/MemberCount").gameObject;
        panel.totalCount = obj.GetComponent<UILabel>();

        obj = transform.Find("MoreMember").gameObject;
        panel.colon = obj.transform;

        // portrait.
        panel.portraits = new UITexture[Panel.PORTRAIT_COUNT];
        for (int i = 0; i < Panel.PORTRAIT_COUNT; ++i)
        {
            obj = transform.Find("Portrait_" + i).gameObject;
            panel.portraits[i] = obj.GetComponent<UITexture>();
            panel.portraits[i].mainTexture = null;
        }
    }
}
