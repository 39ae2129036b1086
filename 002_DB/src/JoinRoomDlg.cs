/*
 * Lets the player find a chat room and join it. Show opens the dialog and requests recommended
 * rooms, and the search button sends the input text. Both replies go through OnSearchCallBack to
 * RefreshRoomList, which fills a reusable list of room bars. Clicking a bar stores its room id,
 * and Done sends a join request for that room; on success it reloads the player's initial chat
 * rooms.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JoinRoomDlg : MonoBehaviour
{
    #region [Mono]
    /// <summary>
    /// Selected room id; 0 means nothing is selected, and each list refresh resets it.
    /// </summary>
    private long _currentRoomId;
    #endregion

    #region [Fields]
    private readonly List<JoinRoomBar> _roomBars = new List<JoinRoomBar>();
    /// <summary>
    /// Number of pooled bars used by the current list; bars at or past this index stay hidden for
    /// later reuse.
    /// </summary>
    private int _roomBarsTop;
    #endregion

    [SerializeField]
    private Panel panel;
    #region [UI Callback]
    public void OnSearchButtonClick()
    {
        MessageHub.inst.GetPortByAction("Chat:searchRoom")
            .SendRequest(Utils.Hash(
                "search_name", panel.input.value), OnSearchCallBack, true);
    }

    public void OnSearchCallBack(bool result, object orgData)
    {
        if (result)
        {
            RefreshRoomList(orgData);
        }
        panel.roomListTable.repositionNow = true;
    }

    public void OnCloseButtonClick()
    {
        Hide();
    }

    public void OnDoneButtonClick()
    {
        // With no selection no request is sent, but the dialog still hides below.
        if (_currentRoomId != 0)
        {
            MessageHub.inst.GetPortByAction("Chat:joinRoom")
                .SendRequest(Utils.Hash("room_id", _currentRoomId),
                    delegate(bool result, object orgSrc)
                    {
                        if (result == true)
                        {
                            MessageHub.inst.GetPortByAction("Chat:getInitChatRooms")
                                .SendRequest(null, null, true);
                        }
                    }, true);
        }
        Hide();
    }
    #endregion

    #region [Mono]
    public void Show()
    {
        gameObject.SetActive(true);

        MessageHub.inst.GetPortByAction("Chat:getRecomChatRooms")
            .SendRequest(Utils.Hash("uid", PlayerData.inst.uid), OnSearchCallBack, true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
    #endregion

    #region [Privates]
    private void RefreshRoomList(object orgData)
    {
        for (int i = 0; i < _roomBars.Count; i++)
        {
            JoinRoomBar bar = _roomBars[i];
            bar.gameObject.SetActive(false);
        }
        _roomBarsTop = 0;
        // The bars are refilled, so any earlier selection no longer points at a shown bar.
        _currentRoomId = 0;

        ArrayList rooms;
        DB.BaseData.CheckAndParseOrgData(orgData, out rooms);
        // A null room list leaves the no-result marker in whatever state it already had.
        if (rooms != null)
        {
            if (rooms.Count > 0)
            {
                panel.NoSearchValue.gameObject.SetActive(false);
                for (int i = 0; i < rooms.Count; i++)
                {
                    AddRoom(rooms[i]);
                }
            }
            else
            {
                panel.NoSearchValue.gameObject.SetActive(true);
            }
        }
        panel.roomListTable.repositionNow = true;
    }

    private void OnRoomBarClick(long roomId)
    {
        for (int i = 0; i < _roomBars.Count; i++)
        {
            // Checks only the bar with a matching id, so the bars behave like a radio group.
            _roomBars[i].isChecked = _roomBars[i].roomId == roomId;
        }
        _currentRoomId = roomId;
    }

    private void AddRoom(object orgData)
    {
        // A new bar is created only when every pooled bar is in use; for example, with 3 pooled
        // bars and 5 rooms, bars named room_103 and room_104 are added.
        if (_roomBarsTop >= _roomBars.Count)
        {
            GameObject obj = NGUITools.AddChild(panel.roomListTable.gameObject, panel.orgRoomBar.gameObject);
            obj.name = "room_" + (100 + _roomBars.Count);
            _roomBars.Add(obj.GetComponent<JoinRoomBar>());
        }

        _roomBars[_roomBarsTop].Show(orgData);
        _roomBars[_roomBarsTop].gameObject.SetActive(true);
        _roomBars[_roomBarsTop].isChecked = false;
        // Plain assignment, so a reused bar never collects duplicate handlers.
        _roomBars[_roomBarsTop].onJoinRoomBarClicked = this.OnRoomBarClick;
        _roomBarsTop++;
    }
    #endregion

    #region [InnerClass]
    [Serializable]
    protected class Panel
    {
        public UIInput input;
        public UITable roomListTable;
        public JoinRoomBar orgRoomBar;
        public Transform NoSearchValue;
    }
    #endregion
}
