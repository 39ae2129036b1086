using System;
using System.Collections;
using DB;

/// <summary>
/// The player's alliance as the game hears of it: the alliance pushes (each raises its onPush
/// event with the payload, after the push's data reached the DB), joining and leaving (the
/// player's user row changing its alliance id), invitations and applications (their table
/// changing) and help requests (the help pushes and a help given).
/// </summary>
public class AllianceManager
{
	private static AllianceManager _instance;

	private long _allianceId;
	private bool _initialized;

	public event Action onJoin;
	public event Action onLeave;
	public event Action onHelpChanged;
	public event Action onInviteChanged;

	public event Action<object> onPushJoin;
	public event Action<object> onPushLeave;
	public event Action<object> onPushDisban;
	public event Action<object> onPushModify;
	public event Action<object> onPushSetRank;
	public event Action<object> onPushTransferHighlord;
	public event Action<object> onPushLevelUpgrade;
	public event Action<object> onPushAcceptApply;
	public event Action<object> onPushDenyApplication;
	public event Action<object> onPushHelpRequest;
	public event Action<object> onPushHelpResponse;
	public event Action<object> onPushHelpComplete;
	public event Action<object> onPushEmpowerTempHighlord;
	public event Action<object> onPushRevokeTempHighlord;
	public event Action<object> onPushTempHighlordTimeup;

	public static AllianceManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new AllianceManager();
			}
			return _instance;
		}
	}

	public void Initialize()
	{
		if (_initialized)
		{
			return;
		}
		_initialized = true;
		_allianceId = PlayerData.inst.allianceId;

		DBManager.inst.DB_User.onDataChanged += OnUserChanged;
		DBManager.inst.DB_AllianceInviteApply.onDataChanged += OnInviteApplyChanged;
		DBManager.inst.DB_AllianceInviteApply.onDataRemoved += OnInviteApplyRemoved;

		AddPush(PortType.PUSH_ALLIANCE_JOIN, OnPushJoin);
		AddPush(PortType.PUSH_ALLIANCE_LEAVE, OnPushLeave);
		AddPush(PortType.PUSH_ALLIANCE_DISBAND, OnPushDisban);
		AddPush(PortType.PUSH_ALLIANCE_MODIFY, OnPushModify);
		AddPush(PortType.PUSH_ALLIANCE_SET_RANK, OnPushSetRank);
		AddPush(PortType.PUSH_ALLIANCE_TRANSFER_HIGHLORD, OnPushTransferHighlord);
		AddPush(PortType.PUSH_ALLIANCE_LEVEL_UPGRADE, OnPushLevelUpgrade);
		AddPush(PortType.PUSH_ALLIANCE_ACCEPT_APPLY, OnPushAcceptApply);
		AddPush(PortType.PUSH_ALLIANCE_DENY_APPLY, OnPushDenyApplication);
		AddPush(PortType.PUSH_ALLIANCE_HELP_REQUEST, OnPushHelpRequest);
		AddPush(PortType.PUSH_ALLIANCE_HELP_RESPONSE, OnPushHelpResponse);
		AddPush(PortType.PUSH_ALLIANCE_HELP_COMPLETE, OnPushHelpComplete);
		AddPush(PortType.PUSH_ALLIANCE_EMPOWER_TEMP_HIGHLORD, OnPushEmpowerTempHighlord);
		AddPush(PortType.PUSH_ALLIANCE_REVOKE_TEMP_HIGHLORD, OnPushRevokeTempHighlord);
		AddPush(PortType.PUSH_ALLIANCE_TEMP_HIGHT_LORD_TIMEUP, OnPushTempHighlordTimeup);
	}

	/// <summary>
	/// Undoes Initialize; the listeners of the events are dropped too, as on a restart every
	/// listener is made anew.
	/// </summary>
	public void Dispose()
	{
		if (_initialized)
		{
			DBManager.inst.DB_User.onDataChanged -= OnUserChanged;
			DBManager.inst.DB_AllianceInviteApply.onDataChanged -= OnInviteApplyChanged;
			DBManager.inst.DB_AllianceInviteApply.onDataRemoved -= OnInviteApplyRemoved;

			RemovePush(PortType.PUSH_ALLIANCE_JOIN, OnPushJoin);
			RemovePush(PortType.PUSH_ALLIANCE_LEAVE, OnPushLeave);
			RemovePush(PortType.PUSH_ALLIANCE_DISBAND, OnPushDisban);
			RemovePush(PortType.PUSH_ALLIANCE_MODIFY, OnPushModify);
			RemovePush(PortType.PUSH_ALLIANCE_SET_RANK, OnPushSetRank);
			RemovePush(PortType.PUSH_ALLIANCE_TRANSFER_HIGHLORD, OnPushTransferHighlord);
			RemovePush(PortType.PUSH_ALLIANCE_LEVEL_UPGRADE, OnPushLevelUpgrade);
			RemovePush(PortType.PUSH_ALLIANCE_ACCEPT_APPLY, OnPushAcceptApply);
			RemovePush(PortType.PUSH_ALLIANCE_DENY_APPLY, OnPushDenyApplication);
			RemovePush(PortType.PUSH_ALLIANCE_HELP_REQUEST, OnPushHelpRequest);
			RemovePush(PortType.PUSH_ALLIANCE_HELP_RESPONSE, OnPushHelpResponse);
			RemovePush(PortType.PUSH_ALLIANCE_HELP_COMPLETE, OnPushHelpComplete);
			RemovePush(PortType.PUSH_ALLIANCE_EMPOWER_TEMP_HIGHLORD, OnPushEmpowerTempHighlord);
			RemovePush(PortType.PUSH_ALLIANCE_REVOKE_TEMP_HIGHLORD, OnPushRevokeTempHighlord);
			RemovePush(PortType.PUSH_ALLIANCE_TEMP_HIGHT_LORD_TIMEUP, OnPushTempHighlordTimeup);
		}
		_initialized = false;
		_instance = null;
	}

	private void AddPush(string action, Action<object> handler)
	{
		MessageHub.inst.GetPortByAction(action).AddEvent(handler);
	}

	private void RemovePush(string action, Action<object> handler)
	{
		MessageHub.inst.GetPortByAction(action).RemoveEvent(handler);
	}

	/// <summary>
	/// A change of the player's alliance id is a join (to a new alliance, also from another one)
	/// or a leave (to none).
	/// </summary>
	private void OnUserChanged(long uid)
	{
		if (uid != PlayerData.inst.uid)
		{
			return;
		}
		long allianceId = PlayerData.inst.allianceId;
		if (allianceId == _allianceId)
		{
			return;
		}
		_allianceId = allianceId;
		if (allianceId > 0)
		{
			Raise(onJoin);
		}
		else
		{
			Raise(onLeave);
		}
	}

	private void OnInviteApplyChanged(long uid, long allianceId)
	{
		Raise(onInviteChanged);
	}

	private void OnInviteApplyRemoved()
	{
		Raise(onInviteChanged);
	}

	/// <summary>
	/// Helps every member's open request at once; the help count changes when it succeeds.
	/// </summary>
	public void HelpAll(Action<bool, object> callback)
	{
		Hashtable postData = new Hashtable();
		postData["alliance_id"] = PlayerData.inst.allianceId;
		MessageHub.inst.GetPortByAction(PortType.ALLIANCE_HELP_RESPONSE_ALL).SendRequest(postData, (ret, data) =>
		{
			if (ret)
			{
				Raise(onHelpChanged);
			}
			if (callback != null)
			{
				callback(ret, data);
			}
		}, true);
	}

	private void OnPushJoin(object data)
	{
		Raise(onPushJoin, data);
	}

	private void OnPushLeave(object data)
	{
		Raise(onPushLeave, data);
	}

	private void OnPushDisban(object data)
	{
		Raise(onPushDisban, data);
	}

	private void OnPushModify(object data)
	{
		Raise(onPushModify, data);
	}

	private void OnPushSetRank(object data)
	{
		Raise(onPushSetRank, data);
	}

	private void OnPushTransferHighlord(object data)
	{
		Raise(onPushTransferHighlord, data);
	}

	private void OnPushLevelUpgrade(object data)
	{
		Raise(onPushLevelUpgrade, data);
	}

	private void OnPushAcceptApply(object data)
	{
		Raise(onPushAcceptApply, data);
	}

	private void OnPushDenyApplication(object data)
	{
		Raise(onPushDenyApplication, data);
	}

	private void OnPushHelpRequest(object data)
	{
		Raise(onPushHelpRequest, data);
		Raise(onHelpChanged);
	}

	private void OnPushHelpResponse(object data)
	{
		Raise(onPushHelpResponse, data);
		Raise(onHelpChanged);
	}

	private void OnPushHelpComplete(object data)
	{
		Raise(onPushHelpComplete, data);
		Raise(onHelpChanged);
	}

	private void OnPushEmpowerTempHighlord(object data)
	{
		Raise(onPushEmpowerTempHighlord, data);
	}

	private void OnPushRevokeTempHighlord(object data)
	{
		Raise(onPushRevokeTempHighlord, data);
	}

	private void OnPushTempHighlordTimeup(object data)
	{
		Raise(onPushTempHighlordTimeup, data);
	}

	private static void Raise(Action handler)
	{
		if (handler != null)
		{
			handler();
		}
	}

	private static void Raise(Action<object> handler, object data)
	{
		if (handler != null)
		{
			handler(data);
		}
	}
}
