using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rtm;
using Rtm.Connection;

/// <summary>
/// The push connection: one RTM client for the player's personal channel, at the first host the
/// manifest names (NetApi.PushSystemHosts). Every message goes as a JSON body {"cmd", "payload"};
/// a pushed body is handed to MessageHub under its cmd, so the port of that action receives the
/// payload, and history answers go through MessageHub's history queue.
/// </summary>
public class PushManager
{
	private static PushManager _instance;

	private RtmClient _client;
	private long _uid;
	private List<long> _groups = new List<long>();
	private Action<bool> _connectCallback;

	/// <summary>Each connect result, and the current state on SyncConnectionState.</summary>
	public event Action<bool> ConnectCallback;

	/// <summary>Raised when a connect fails because the manifest names no push host: retrying cannot help.</summary>
	public event Action ConsistentErrorCallback;

	/// <summary>Raised when the same user signs in elsewhere and this connection is closed.</summary>
	public event Action OnKickedOutCallback;

	public static PushManager inst
	{
		get
		{
			if (_instance == null)
			{
				_instance = new PushManager();
			}
			return _instance;
		}
	}

	public bool IsConnected
	{
		get
		{
			return _client != null && _client.IsConnected;
		}
	}

	/// <summary>
	/// The user id of the connection is the player's personal channel id.
	/// </summary>
	public void Init(long userChannelId)
	{
		_uid = userChannelId;
	}

	/// <summary>
	/// Connects and joins the channels; the callback, and then ConnectCallback, hear the result.
	/// </summary>
	public void DoConnect(List<long> channels, Action<bool> callback)
	{
		_groups = new List<long>(channels);
		_connectCallback = callback;
		Connect();
	}

	/// <summary>
	/// Drops the current connection and connects again to the same channels.
	/// </summary>
	public void ReConnect()
	{
		Close();
		Connect();
	}

	private void Connect()
	{
		Close();
		string host = GetHost();
		if (string.IsNullOrEmpty(host))
		{
			D.error("[RTM] no push host in the manifest");
			OnConnected(false);
			if (ConsistentErrorCallback != null)
			{
				ConsistentErrorCallback();
			}
			return;
		}
		_client = new RtmClient(host, _uid);
		_client.OnMessage += OnPushMessage;
		_client.OnKickout += OnKickout;
		foreach (long group in _groups)
		{
			_client.JoinGroup(group);
		}
		_client.Connect(OnConnected);
	}

	private string GetHost()
	{
		ArrayList hosts = NetApi.inst.PushSystemHosts;
		if (hosts == null || hosts.Count == 0 || hosts[0] == null)
		{
			return null;
		}
		return hosts[0].ToString();
	}

	private void OnConnected(bool result)
	{
		Debug.Log("[RTM] connect " + (result ? "ok" : "failed"));
		if (_connectCallback != null)
		{
			_connectCallback(result);
		}
		if (ConnectCallback != null)
		{
			ConnectCallback(result);
		}
	}

	private void OnKickout()
	{
		Close();
		if (OnKickedOutCallback != null)
		{
			OnKickedOutCallback();
		}
	}

	/// <summary>
	/// A body that is not {"cmd", "payload"} JSON is logged and dropped; its "timestamp" and "data"
	/// go to MessageHub as a request's answer's do.
	/// </summary>
	private void OnPushMessage(Msg msg)
	{
		Hashtable data = Utils.Json2Object(msg.Body, true) as Hashtable;
		if (data == null || !data.ContainsKey("cmd"))
		{
			D.warn("[RTM] unknown push: " + msg.Body);
			return;
		}
		MessageInfo info = MessageHub.inst.PopMsgInfo();
		info.Action = data["cmd"].ToString();
		info.Payload = data["payload"];
		info.TimeStamp = data["timestamp"] != null ? Convert.ToInt64(data["timestamp"]) : 0;
		info.Data = data["data"];
		MessageHub.inst.OnMessage(info);
	}

	private string Body(string cmd, object payload)
	{
		Hashtable data = new Hashtable();
		data["cmd"] = cmd;
		data["payload"] = payload;
		return Utils.Object2Json(data);
	}

	/// <summary>Sends to one user's personal channel; false when not connected.</summary>
	public bool Send(string cmd, long channelId, object payload)
	{
		return _client != null && _client.SendMessage(channelId, Body(cmd, payload));
	}

	/// <summary>Sends to a channel; false when not connected.</summary>
	public bool SendGroup(string cmd, long channelId, object payload)
	{
		return _client != null && _client.SendGroupMessage(channelId, Body(cmd, payload));
	}

	/// <summary>Sends plain text to a channel; false when not connected.</summary>
	public bool PushGroup(string cmd, long channelId, string text)
	{
		return SendGroup(cmd, channelId, text);
	}

	public void GroupJoin(long channelId)
	{
		if (!_groups.Contains(channelId))
		{
			_groups.Add(channelId);
		}
		if (_client != null)
		{
			_client.JoinGroup(channelId);
		}
	}

	public void GroupLeave(long channelId)
	{
		_groups.Remove(channelId);
		if (_client != null)
		{
			_client.LeaveGroup(channelId);
		}
	}

	/// <summary>
	/// The channel's latest messages reach the callback through MessageHub's history queue, on
	/// the update loop.
	/// </summary>
	public bool GroupHistoryMessage(long channelId, int num, long offset, Action<MsgResult> callback)
	{
		if (_client == null)
		{
			return false;
		}
		return _client.GetGroupMessages(channelId, num, offset, result =>
		{
			MessageHub.HistoryMsgReslut history = new MessageHub.HistoryMsgReslut();
			history.callback = callback;
			history.param = result;
			MessageHub.inst.PushHistoryResult(history);
		});
	}

	/// <summary>Which of these personal channels are online; false when not connected.</summary>
	public bool GetOnlineUsers(List<long> channelIds, Action<List<long>> callback)
	{
		return _client != null && _client.GetOnlineUsers(channelIds, callback);
	}

	/// <summary>
	/// The device lost its network: the connection is closed and the listeners hear so.
	/// </summary>
	public void NotifyDisconnect()
	{
		if (_client == null)
		{
			return;
		}
		Close();
		if (ConnectCallback != null)
		{
			ConnectCallback(false);
		}
	}

	/// <summary>
	/// Tells the listeners whether the connection stands, once one was made.
	/// </summary>
	public void SyncConnectionState()
	{
		if (_client != null && ConnectCallback != null)
		{
			ConnectCallback(_client.IsConnected);
		}
	}

	private void Close()
	{
		if (_client != null)
		{
			_client.OnMessage -= OnPushMessage;
			_client.OnKickout -= OnKickout;
			_client.Close();
			_client = null;
		}
	}

	public void Dispose()
	{
		Close();
		_groups.Clear();
		_connectCallback = null;
		ConnectCallback = null;
		ConsistentErrorCallback = null;
		OnKickedOutCallback = null;
	}
}
