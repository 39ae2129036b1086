/*
 * Builds a room's member screen from four ChatRoomMemberContainer groups: owner, admin, member and
 * banned. Setup looks up the room in DBManager. Refresh passes the room id through the containers'
 * shared static param, and it shows the banned group only when the local player's title ranks
 * above member. While enabled, the list listens to the room database. It rebuilds when this room
 * changes and closes the dialog when the room is removed.
 */
using UnityEngine;
using DB;
using UI;

public class ChatRoomMemberList : MonoBehaviour
{
    [System.Serializable]
    public class Panel
    {
        public ChatRoomMemberContainer owner;
        public ChatRoomMemberContainer admin;
        public ChatRoomMemberContainer member;
        public ChatRoomMemberContainer baned;
    }

    [SerializeField] Panel panel;

    public class Data
    {
        public long roomId;
        public ChatRoomData roomData;
    }
    Data data = new Data();

    public void Setup(long roomId)
    {
        data.roomId = roomId;
        // Kept so Refresh can find the local player's title. The event handlers call Setup rather
        // than Refresh, so this is fetched again on each change.
        data.roomData = DBManager.inst.DB_room.Get(data.roomId);

        Refresh();
    }

    public void Refresh()
    {
        ChatRoomMemberContainer.param.roomId = data.roomId;
        panel.owner.Setup(ChatRoomMemberContainer.param);
        panel.admin.Setup(ChatRoomMemberContainer.param);
        panel.member.Setup(ChatRoomMemberContainer.param);

        // Only the local player's entry matters. If they are not in the room, the banned group
        // keeps its current visibility.
        foreach (DB.ChatRoomMember member in data.roomData.members.Values)
        {
            if (member.uid == PlayerData.inst.uid)
            {
                // Relies on the numeric order of ChatRoomMember.Title: any title comparing greater
                // than member sees the banned group.
                if (member.title > DB.ChatRoomMember.Title.member)
                {
                    panel.baned.gameObject.SetActive(true);
                    panel.baned.Setup(ChatRoomMemberContainer.param);
                }                
                else
                {
                    panel.baned.gameObject.SetActive(false);
                }
                break;
            }
        }
    }

    public void Reset()
    {
        GameObject go;
        
        // Each group's title is set before its Reset, and its later Setup filters members by that
        // title.
        go = transform.Find("Table/0_OwnerContainer").gameObject;
        panel.owner = go.GetComponent<ChatRoomMemberContainer>();
        panel.owner.title = ChatRoomMember.Title.owner;
        panel.owner.titleText = "Owner*";
        panel.owner.titleIconName = "star_rank";
        panel.owner.Reset();

        go = transform.Find("Table/1_AdminContainer").gameObject;
        panel.admin = go.GetComponent<ChatRoomMemberContainer>();
        panel.admin.title = ChatRoomMember.Title.admin;
        panel.admin.titleText = "Admin*";
        panel.admin.titleIconName = "icon_crown";
        panel.admin.Reset();

        go = transform.Find("Table/2_MemberContainer").gameObject;
        panel.member = go.GetComponent<ChatRoomMemberContainer>();
        panel.member.title = ChatRoomMember.Title.member;
        panel.member.titleText = "Member*";
        panel.member.titleIconName = "alliance_members_icon";
        panel.member.Reset();

        go = transform.Find("Table/3_BanedContainer").gameObject;
        panel.baned = go.GetComponent<ChatRoomMemberContainer>();
        panel.baned.title = ChatRoomMember.Title.blackList;
        panel.baned.titleText = "Baned*";
        panel.baned.titleIconName = "alliance_members_icon";
        panel.baned.Reset();
    }

    public void OnRoomDataChanged(long roomId) 
    {
        if (roomId == data.roomId)
        {
             Setup(roomId);
        }
    }

    public void OnRoomMemberDataChanged(long roomId, long uid)
    {
        if (roomId == data.roomId)
        {
            Setup(roomId);
        }
    }

    void OnRoomRemoved(long roomId)
    {
        if (roomId == data.roomId)
        {
            // Calls UIManager.CloseDlg when the room this list shows is removed.
            UIManager.inst.CloseDlg(null);
        }
    }

    public void OnEnable()
    {
        DBManager.inst.DB_room.onDataChanged += OnRoomDataChanged;
        DBManager.inst.DB_room.onDataRemove += OnRoomRemoved;
        DBManager.inst.DB_room.onMemberChanged += OnRoomMemberDataChanged;
        // Member removal reuses OnRoomDataChanged and so triggers the same full rebuild.
        DBManager.inst.DB_room.onMemberRemoved += OnRoomDataChanged;
    }

    public void OnDisable()
    {
        // These must mirror the subscriptions in OnEnable exactly, so a disabled list receives no
        // room events.
        DBManager.inst.DB_room.onDataChanged -= OnRoomDataChanged;
        DBManager.inst.DB_room.onDataRemove -= OnRoomRemoved;
        DBManager.inst.DB_room.onMemberChanged -= OnRoomMemberDataChanged;
        DBManager.inst.DB_room.onMemberRemoved -= OnRoomDataChanged;
    }
}
