/*
 * Runs the room settings panel. Setup loads the room's open and search flags and its title, and
 * finds the local player among the members. Only titles ranking above member get editing enabled.
 * The two toggle properties keep a bool and its switch sprite in step. Done sends all three values
 * in one Chat:setupRoom request for those who may edit, then hides the panel.
 */
using UnityEngine;
using DB;

public class ChatRoomSetting : MonoBehaviour
{
    [System.Serializable]
    public class Panel
    {
        public UILabel title;

        public UILabel welMsgTitle;
        public UILabel welText;
        public UIInput welInput;
        public BoxCollider welBoxCollider;

        public UISprite privateSwitchSprite;
        public UIButton BT_private;

        public UISprite searchSwitchSprite;
        public UIButton BT_search;

        public UIButton BT_done;
    }
    [SerializeField]
    Panel panel;

    public class Data
    {
        public ChatRoomData roomData;
        public ChatRoomMember curMember;
    }
    Data data = new Data();


    bool _isOpen = false;
    /// <summary>
    /// Setting the property always updates the sprite: slider_01 for on, slider_02 for off.
    /// isSearched follows the same rule.
    /// </summary>
    bool isOpen
    {
        get { return _isOpen; }
        set
        {
            _isOpen = value;
            if (value)
            {
                panel.privateSwitchSprite.spriteName = "slider_01";
            }
            else
            {
                panel.privateSwitchSprite.spriteName = "slider_02";
            }
        }
    }

    bool _isSearched = false;
    bool isSearched
    {
        get { return _isSearched; }
        set
        {
            _isSearched = value;
            if (value)
            {
                panel.searchSwitchSprite.spriteName = "slider_01";
            }
            else
            {
                panel.searchSwitchSprite.spriteName = "slider_02";
            }
        }
    }

    public void Setup(ChatRoomData roomData)
    {
        data.roomData = roomData;
        isOpen = data.roomData.isOpen;
        isSearched = data.roomData.isSearch;

        // Assumes the local player is among the members, since the title check below reads
        // data.curMember.
        foreach (ChatRoomMember member in roomData.members.Values)
        {
            if (member.uid == PlayerData.inst.uid)
            {
                data.curMember = member;
            }
        }

        // Titles greater than member by enum order may edit. Others get a different heading, and
        // the input, its collider and both toggle buttons are disabled.
        if (data.curMember.title > ChatRoomMember.Title.member)
        {
            panel.title.text = Utils.XLAT("chat_uppercase_settings_title");
            panel.welInput.enabled = true;
            panel.welBoxCollider.enabled = true;
            panel.BT_private.enabled = true;
            panel.BT_search.enabled = true;
        }
        else
        {
            panel.title.text = Utils.XLAT("chat_view_welcome_message_settings_title");
            panel.welInput.enabled = false;
            panel.welBoxCollider.enabled = false;
            panel.BT_private.enabled = false;
            panel.BT_search.enabled = false;
        }

        // Order matters: setting the input value rewrites its label, so the room title is written
        // to the label afterwards to stay visible.
        panel.welInput.value = string.Empty;
        panel.welText.text = data.roomData.roomTitle;
    }

    public void OnOpenClick()
    {
        isOpen = !isOpen;
    }

    public void OnCloseClick()
    {
        gameObject.SetActive(false);
    }

    public void OnSearchClick()
    {
        isSearched = !isSearched;
    }

    public void OnDoneClick()
    {
        if (data.curMember.title > ChatRoomMember.Title.member)
        {
            // The title is read from the label, not the input value. The flags encode on as 1 and
            // off as 2. There is no callback, so the panel closes at once whatever the server
            // answers.
            MessageHub.inst.GetPortByAction("Chat:setupRoom").SendRequest(Utils.Hash(
                    "room_id", data.roomData.roomId,
                    "title", panel.welText.text,
                    "is_open", isOpen ? 1 : 2,
                    "is_search", isSearched ? 1 : 2));
        }
        
        OnCloseClick();
    }

    public void Reset()
    {
        GameObject go;

        // Each Find depends on the exact hierarchy path, and a missing child makes the .gameObject
        // access throw.
        go = transform.Find("Background/Title_Bar").gameObject;
        panel.title = go.GetComponent<UILabel>();

        go = transform.Find("Welcome_Message_Container/Welcome_Label").gameObject;
        panel.welMsgTitle = go.GetComponent<UILabel>();

        go = transform.Find("Welcome_Message_Container/Top_Header/Input/Text").gameObject;
        panel.welText = go.GetComponent<UILabel>();

        go = transform.Find("Welcome_Message_Container/Top_Header/Input").gameObject;
        panel.welInput = go.GetComponent<UIInput>();
        panel.welBoxCollider = go.GetComponent<BoxCollider>();

        go = transform.Find("PrivateSetting").gameObject;
        panel.BT_private = go.GetComponent<UIButton>();

        go = transform.Find("PrivateSetting/Switch").gameObject;
        panel.privateSwitchSprite = go.GetComponent<UISprite>();

        go = transform.Find("SearchedSetting").gameObject;
        panel.BT_search = go.GetComponent<UIButton>();

        go = transform.Find("SearchedSetting/Switch").gameObject;
        panel.searchSwitchSprite = go.GetComponent<UISprite>();

        go = transform.Find("Btn_Done").gameObject;
        panel.BT_done = go.GetComponent<UIButton>();
    }
}
