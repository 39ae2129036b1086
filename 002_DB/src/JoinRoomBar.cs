using System;
using System.Collections;
using UnityEngine;
using DB;

/// <summary>
/// One room of the join-room list: the room's name and title from the search reply, and a check
/// mark while it is the picked room. A tap reports the room's id to the list.
/// </summary>
public class JoinRoomBar : MonoBehaviour
{
	[Serializable]
	protected class Panel
	{
		public UILabel roomName;
		public UILabel roomTitle;
		public GameObject checkMark;
	}
	[SerializeField]
	Panel panel;

	public Action<long> onJoinRoomBarClicked;

	private long _roomId;
	private bool _isChecked;

	public long roomId
	{
		get { return _roomId; }
	}

	public bool isChecked
	{
		get { return _isChecked; }
		set
		{
			_isChecked = value;
			panel.checkMark.SetActive(value);
		}
	}

	/// <summary>
	/// Fields missing from the reply show empty; a reply that is not a table leaves the bar with
	/// room id 0.
	/// </summary>
	public void Show(object orgData)
	{
		_roomId = ChatRoomData.INVALID_ID;
		string name = string.Empty;
		string title = string.Empty;
		Hashtable data;
		if (BaseData.CheckAndParseOrgData(orgData, out data))
		{
			DatabaseTools.UpdateData(data, ChatRoomData.Params.CHAT_ROOM_ID, ref _roomId);
			DatabaseTools.UpdateData(data, ChatRoomData.Params.CHAT_ROOM_NAME, ref name);
			DatabaseTools.UpdateData(data, ChatRoomData.Params.CHAT_ROOM_TITLE, ref title);
		}
		panel.roomName.text = name;
		panel.roomTitle.text = title;
	}

	public void OnBarClick()
	{
		if (onJoinRoomBarClicked != null)
		{
			onJoinRoomBarClicked(_roomId);
		}
	}
}
