/*
 * Shows one collapsible group of a room's members who share a single title, with a header icon, a
 * title and a count. Setup takes a room id. Refresh reads the room from DBManager, records the
 * local player's own title and keeps the members whose title equals the container's. Each kept
 * member goes into a pooled ChatRoomMemberBar cloned from a hidden template. The expand button
 * plays a scale tween on the member area and a rotation on the arrow. Reset configures both tweens
 * and prepares the template, so it must run before Setup.
 */
using System.Collections.Generic;
using UnityEngine;
using DB;

public class ChatRoomMemberContainer : MonoBehaviour
{
    [System.Serializable]
    public class Panel
    {
        public UISprite baseInfoIcon;
        public UILabel baseInfoTitle;
        public UILabel baseInfoCount;
        public UIButton BT_Expand;
        public UIWidget memberContainer;

        /// <summary>
        /// Hidden template row that Refresh clones into memberContainer for each new slot.
        /// </summary>
        public ChatRoomMemberBar memberBarOrg;

        /// <summary>
        /// Pool of created rows. It only grows; rows not needed are deactivated, not destroyed.
        /// </summary>
        public List<ChatRoomMemberBar> memberSlots = new List<ChatRoomMemberBar>();

        public TweenRotation Tween_ExpandRotate;
        public TweenScale Tween_DetailScale;
    }

    [SerializeField] Panel panel;

    public string titleText
    {
        set { panel.baseInfoTitle.text = value; }
    }
    public string titleIconName
    {
        set { panel.baseInfoIcon.spriteName = value; }
    }

    bool _isExpanded = false;
    public bool isExpanded
    {
        get { return _isExpanded; }
        // Plays the tweens only on a real change, forward to expand and reversed to collapse, so
        // setting the same value again does not restart the animation.
        set
        {
            if (value != _isExpanded)
            {
                _isExpanded = value;
                panel.Tween_DetailScale.Play(value);
                panel.Tween_ExpandRotate.Play(value);
            }
        }
    }

    // --------------------------------- Runtime Data -------------------------------
    public class Data
    {
        public long roomId;
        public ChatRoomMember.Title selfTitle;
        public ChatRoomMember.Title containerTitle;

        public List<ChatRoomMember> members;

        public void SetData(Parameter param)
        {
            this.roomId = param.roomId;
        }
    }
    Data data = new Data();

    // --------------------------------- Show Interface ------------
    public class Parameter
    {
        public long roomId;
    }
    public static Parameter param = new Parameter();

    public void Setup(Parameter param)
    {
        data.SetData(param);
        // Taken from the public title field, which ChatRoomMemberList sets in its Reset.
        data.containerTitle = this.title;

        Refresh();
    }

    public ChatRoomMember.Title title;
    public void Refresh()
    {
        ChatRoomData roomData = DBManager.inst.DB_room.Get(data.roomId);
        // Every refresh collapses the group. The setter animates only if the group was expanded.
        this.isExpanded = false;

        List<ChatRoomMember> members = new List<ChatRoomMember>();

        foreach (ChatRoomMember member in roomData.members.Values)
        {
            // The viewer's title comes from this scan. If the viewer is absent, the value from the
            // previous refresh stays.
            if (member.uid == PlayerData.inst.uid)
            {
                data.selfTitle = member.title;
            }
            if (member.title == data.containerTitle)
            {
                members.Add(member);
            }
        }

        #region create member slots and init member slots
        // Creates only the missing rows. With 2 slots and 5 members, rows member102 to member104
        // are added at y -500, -700 and -900: 200 units apart, starting at -100.
        for (int i = panel.memberSlots.Count; i < members.Count; ++i)
        {
            GameObject member = NGUITools.AddChild(panel.memberContainer.gameObject, panel.memberBarOrg.gameObject);
            member.name = "member" + (100 + i);

            member.transform.localPosition = new Vector3(0, i * -200 - 100, 0);
            panel.memberSlots.Add(member.GetComponent <ChatRoomMemberBar>());
        }
        // Both numbers are the same count, e.g. (3/3).
        panel.baseInfoCount.text = string.Format("({0}/{1})", members.Count, members.Count);
        for (int i = 0; i < members.Count; ++i)
        {
            // The static param is overwritten on each pass, which works because the bar's Setup
            // copies it immediately.
            ChatRoomMemberBar.param.selfTitle = data.selfTitle;
            ChatRoomMemberBar.param.member = members[i];

            // Clones start inactive because Reset deactivated the template, so each slot in use is
            // switched on here.
            panel.memberSlots[i].gameObject.SetActive(true);
            panel.memberSlots[i].Setup(ChatRoomMemberBar.param);
        }

        for (int i = members.Count; i < panel.memberSlots.Count; ++i)
        {
            panel.memberSlots[i].gameObject.SetActive(false);
        }
        #endregion
        // The height matches the 200-unit row pitch, e.g. 3 members give 600.
        panel.memberContainer.height = members.Count * 200;
    }

    // ---------------------------------- User Event Handler ---------------------------
    public void OnExpandClick()
    {
        isExpanded = !isExpanded;
    }

    // ---------------------------------- Build Initial UI Status ------------------------
    public void Reset()
    {
        // The group starts collapsed: the arrow is unrotated and the member area is scaled to zero
        // height, matching the scale tween's from value. Both tweens are disabled so they play
        // only when isExpanded changes.
        GameObject go;

        go = transform.Find("BaseInfoContainer/BaseInfoIcon").gameObject;
        panel.baseInfoIcon = go.GetComponent<UISprite>();

        go = transform.Find("BaseInfoContainer/BaseInfoTitle").gameObject;
        panel.baseInfoTitle = go.GetComponent<UILabel>();

        go = transform.Find("BaseInfoContainer/BaseInfoCount").gameObject;
        panel.baseInfoCount = go.GetComponent<UILabel>();

        go = transform.Find("BaseInfoContainer/Btn_expand").gameObject;
        panel.BT_Expand = go.GetComponent<UIButton>();
        panel.BT_Expand.transform.localRotation = Quaternion.identity;
        go = transform.Find("MemberContainer").gameObject;
        panel.memberContainer = go.GetComponent<UIWidget>();
        panel.memberContainer.transform.localScale = new Vector3(1, 0, 1);

        panel.Tween_DetailScale = go.GetComponent<TweenScale>();
        // updateTable makes NGUI reposition the enclosing table while the height animates, so the
        // groups below follow the expansion.
        panel.Tween_DetailScale.updateTable = true;
        panel.Tween_DetailScale.from = new Vector3(1, 0, 1);
        panel.Tween_DetailScale.to = new Vector3(1, 1, 1);
        panel.Tween_DetailScale.duration = 0.1f;
        panel.Tween_DetailScale.enabled = false;

        go = transform.Find("MemberContainer/MemberBarOrg").gameObject;
        panel.memberBarOrg = go.GetComponent<ChatRoomMemberBar>();
        // The template's widgets are wired before it is hidden, so each clone carries references
        // to its own children.
        panel.memberBarOrg.Reset(); 
        panel.memberBarOrg.gameObject.SetActive(false);

        go = transform.Find("BaseInfoContainer/Btn_expand").gameObject;
        panel.Tween_ExpandRotate = go.GetComponent<TweenRotation>();
        panel.Tween_ExpandRotate.from = Vector3.zero;
        panel.Tween_ExpandRotate.to = new Vector3(0, 0, -90);
        panel.Tween_ExpandRotate.duration = 0.1f;
        panel.Tween_ExpandRotate.enabled = false;
    }
}
