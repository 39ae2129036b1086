/*
 * Runs the second room-creation step. Show stores the name and privacy choice from step one, and
 * Done sends them with the entered title in a Chat:createRoom request. When that request succeeds,
 * the room list is reloaded through Chat:getInitChatRooms.
 */
using UnityEngine;

public class CreateRoomStepDlg2 : MonoBehaviour
{
    [System.Serializable]
    protected class Panel
    {
        public UIInput input;
    }

    [SerializeField]
    protected Panel panel;

    private string newRoomName;
    private bool newRoomIsPrivate;

    public void OnCloseButtonClick()
    {
        Hide();
    }

    public void OnDoneButtonClick()
    {
        // is_open is 2 for private and 1 for public, the same encoding ChatRoomSetting uses, and
        // is_search is always 1. Hide runs before the reply arrives.
        MessageHub.inst.GetPortByAction("Chat:createRoom").SendRequest(Utils.Hash("name", newRoomName,
            "is_open", newRoomIsPrivate ? "2" : "1",
            "is_search", "1", "title", panel.input.value), (bool result, object orgSrc) =>
                {
                    // reload the room list
                    if (result)
                    {
                        MessageHub.inst.GetPortByAction("Chat:getInitChatRooms").SendRequest(null, null, true);
                    }
                });
        Hide();
    }

    public void Show(string roomName, bool isPrivate)
    {
        gameObject.SetActive(true);
        newRoomName = roomName;
        newRoomIsPrivate = isPrivate;
        panel.input.value = string.Empty;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnTextChanged()
    {
        // Caps the title through Utils.GetLimitStr with a limit of 99 on every change.
        panel.input.value = Utils.GetLimitStr(panel.input.value, 99);
    }
}
