using System;
using System.Collections;
using DB;

/// <summary>
/// The player's alliance as the game hears of it: the alliance pushes (each raises its onPush
/// event with the payload, after the push's data reached the DB), joining and leaving (the
/// player's user row changing its alliance id), invitations and applications (their table
/// changing) and help requests (the help pushes and a help given). The player's alliance actions
/// (create, join, apply, answer an invitation, set up, disband, kick, ask for help) go to the
/// server through MessageHub; their results reach the DB with the replies and pushes.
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
	/// Member titles as AllianceMemberData.title holds them: 1 to 4 the ranks, 4 the officers; 5 the
	/// acting leader while the leader is away; 6 the leader, who wears the rank 5 crown
	/// (AllianceUtilities.GetCrownIconPath).
	/// </summary>
	public enum MemberTitle
	{
		officer = 4,
		temp_leader = 5,
		leader = 6
	}

	/// <summary>
	/// Joins an open alliance at once; the user row's new alliance id then raises onJoin.
	/// </summary>
	public void JoinAlliance(long allianceId, Action<bool, object> callback)
	{
		Hashtable postData = new Hashtable();
		postData["alliance_id"] = allianceId;
		Send(PortType.ALLIANCE_JOIN_ALLIANCE, postData, callback);
	}

	/// <summary>
	/// Applies to an alliance that takes members by application.
	/// </summary>
	public void Apply(long allianceId, Action<bool, object> callback)
	{
		Hashtable postData = new Hashtable();
		postData["alliance_id"] = allianceId;
		Send(PortType.ALLIANCE_APPLY_ALLIANCE, postData, callback);
	}

	/// <summary>
	/// Adds a message to the player's application to that alliance.
	/// </summary>
	public void ApplyComment(long allianceId, string comment, Action<bool, object> callback)
	{
		Hashtable postData = new Hashtable();
		postData["alliance_id"] = allianceId;
		postData["content"] = comment;
		Send(PortType.ALLIANCE_APPLY_COMMENT, postData, callback);
	}

	/// <summary>
	/// Takes back the player's application to that alliance.
	/// </summary>
	public void RevokeApplication(long allianceId, Action<bool, object> callback)
	{
		Hashtable postData = new Hashtable();
		postData["alliance_id"] = allianceId;
		Send(PortType.ALLIANCE_REVOKE_APPLY_BY_USER, postData, callback);
	}

	/// <summary>
	/// Founds a new alliance led by the player; the user row's new alliance id then raises onJoin.
	/// </summary>
	public void CreateAlliance(string name, string acronym, string publicMessage, string language, int symbolCode, bool isPrivate, string powerLimit, Action<bool, object> callback)
	{
		Hashtable postData = new Hashtable();
		postData[AllianceData.Params.NAME] = name;
		postData[AllianceData.Params.ACRONYM] = acronym;
		postData[AllianceData.Params.PUBLIC_MESSAGE] = publicMessage;
		postData[AllianceData.Params.LANGUAGE] = language;
		postData[AllianceData.Params.SYMBOL_CODE] = symbolCode;
		postData[AllianceData.Params.IS_PRIVATE] = isPrivate ? 1 : 0;
		postData[AllianceData.Params.POWER_LIMIT] = powerLimit;
		Send(PortType.ALLIANCE_CREATE_ALLAINCE, postData, callback);
	}

	/// <summary>
	/// Sets the language, public message and privacy of the player's alliance.
	/// </summary>
	public void SetupAllianceInfo(string language, string publicMessage, bool isPrivate, Action<bool, object> callback)
	{
		Hashtable postData = new Hashtable();
		postData["alliance_id"] = PlayerData.inst.allianceId;
		postData[AllianceData.Params.LANGUAGE] = language;
		postData[AllianceData.Params.PUBLIC_MESSAGE] = publicMessage;
		postData[AllianceData.Params.IS_PRIVATE] = isPrivate ? 1 : 0;
		Send(PortType.ALLIANCE_SETUP_ALLIANCE_INFO, postData, callback);
	}

	/// <summary>
	/// Accepts that alliance's invitation; the user row's new alliance id then raises onJoin.
	/// </summary>
	public void AcceptInvitation(long allianceId, Action<bool, object> callback)
	{
		AnswerInvitation(allianceId, "accept", callback);
	}

	/// <summary>
	/// Turns down that alliance's invitation.
	/// </summary>
	public void DenyInvitation(long allianceId, Action<bool, object> callback)
	{
		AnswerInvitation(allianceId, "deny", callback);
	}

	private void AnswerInvitation(long allianceId, string operate, Action<bool, object> callback)
	{
		Hashtable postData = new Hashtable();
		postData["alliance_id"] = allianceId;
		postData["operate"] = operate;
		Send(PortType.ALLIANCE_DENY_OR_ACCEPT_INVITE_BY_USER, postData, callback);
	}

	/// <summary>
	/// Removes a member from the player's alliance.
	/// </summary>
	public void Kick(long uid)
	{
		Hashtable postData = new Hashtable();
		postData["alliance_id"] = PlayerData.inst.allianceId;
		postData["kicked_uid"] = uid;
		Send(PortType.ALLIANCE_KICK_USER_FROM_ALLIANCE, postData, null);
	}

	/// <summary>
	/// Disbands the alliance (its leader's action); the player's user row losing its alliance id
	/// then raises onLeave.
	/// </summary>
	public void DisbanAlliance(long allianceId, Action<bool, object> callback)
	{
		Hashtable postData = new Hashtable();
		postData["alliance_id"] = allianceId;
		Send(PortType.ALLIANCE_DISBAN_ALLIANCE, postData, callback);
	}

	/// <summary>
	/// Asks the alliance to help with one of the player's jobs; the help count changes when it
	/// succeeds.
	/// </summary>
	public void AskHelp(long jobId, Action<bool, object> callback)
	{
		Hashtable postData = new Hashtable();
		postData["alliance_id"] = PlayerData.inst.allianceId;
		postData["job_id"] = jobId;
		Send(PortType.ALLIANCE_ASK_FOR_HELP, postData, (ret, data) =>
		{
			if (ret)
			{
				Raise(onHelpChanged);
			}
			if (callback != null)
			{
				callback(ret, data);
			}
		});
	}

	private void Send(string action, Hashtable postData, Action<bool, object> callback)
	{
		MessageHub.inst.GetPortByAction(action).SendRequest(postData, callback, true);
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
