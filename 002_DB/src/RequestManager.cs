using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends the game's commands to the server and hands each answer to MessageHub. It sits on the
/// GameEngine object and runs the LoaderHttp coroutines.
/// A command goes to the API address as {"class", "method", "params", "token"} ("Module:method" is
/// split at its colon, each part sent as it is written). The server answers
/// {"ret": bool, "timestamp": milliseconds, "data": {"set", "del"}, "payload"}.
/// SendRequest uses the single request slot of LoaderManager, so requests go one at a time, in the
/// order they are sent; SendLoader queues a background batch.
/// </summary>
public class RequestManager : MonoBehaviour
{
	private static RequestManager _instance;

	public static RequestManager inst
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<RequestManager>();
			}
			return _instance;
		}
	}

	private Queue<Action> _pending = new Queue<Action>();
	private bool _requesting;

	void Awake()
	{
		_instance = this;
	}

	public void BeginCoroutine(IEnumerator routine)
	{
		StartCoroutine(routine);
	}

	public void SendRequest(string action, Hashtable postData, Action<bool, object> callback, bool blockScreen)
	{
		LoaderBatch batch = LoaderManager.inst.PopBatch();
		LoaderInfo info = LoaderManager.inst.PopInfo();
		info.URL = NetApi.inst.BuildApiUrl();
		info.Action = action;
		info.Type = LoaderInfo.HTTP;
		info.TimeOut = 15;
		info.AutoRetry = false;
		info.PostData = BuildPostData(action, postData);
		info.OnCallback = callback;
		batch.Add(info);
		batch.finishedEvent += (LoaderBatch b) =>
		{
			LoaderInfo result = b.GetResultInfo(action);
			if (result.ResData == null)
			{
				// No answer: the network error box offers to send it again.
				NetWorkDetector.Instance.RetryTip(() => SendRequest(action, postData, callback, blockScreen));
			}
			else
			{
				OnAnswer(result);
			}
			LoaderManager.inst.ReuqestDone();
			_requesting = false;
			SendNext();
		};
		_pending.Enqueue(() => LoaderManager.inst.RequestStart(batch, blockScreen));
		SendNext();
	}

	public void SendLoader(string action, Hashtable postData, Action<bool, object> callback = null, bool autoRetry = true, bool useStack = false)
	{
		LoaderBatch batch = LoaderManager.inst.PopBatch();
		batch.Add(action, NetApi.inst.BuildApiUrl(), BuildPostData(action, postData), autoRetry, LoaderManager.TYPE_LOADER);
		batch.GetResultInfo(action).OnCallback = callback;
		batch.finishedEvent += (LoaderBatch b) => OnAnswer(b.GetResultInfo(action));
		LoaderManager.inst.Add(batch, useStack);
	}

	private void SendNext()
	{
		if (!_requesting && _pending.Count > 0)
		{
			_requesting = true;
			_pending.Dequeue()();
		}
	}

	private Hashtable BuildPostData(string action, Hashtable postData)
	{
		int colon = action.IndexOf(':');
		Hashtable ht = new Hashtable();
		ht["class"] = colon < 0 ? action : action.Substring(0, colon);
		ht["method"] = colon < 0 ? string.Empty : action.Substring(colon + 1);
		ht["params"] = postData != null ? postData : new Hashtable();
		ht["token"] = NetApi.inst.Token;
		return ht;
	}

	/// <summary>
	/// Turns the answer into a MessageInfo for MessageHub. A background load without an answer (it
	/// failed or timed out) reaches only its callback, with false and no payload.
	/// </summary>
	private void OnAnswer(LoaderInfo info)
	{
		MessageInfo msgInfo = MessageHub.inst.PopMsgInfo();
		msgInfo.Callback = info.OnCallback;
		Hashtable result = null;
		if (info.ResData != null)
		{
			result = Utils.Json2Object(Encryptor.LoaderDecode(info), true) as Hashtable;
		}
		if (result != null)
		{
			msgInfo.Action = info.Action;
			msgInfo.Ret = result[NetApi.DATA_RETURN_PARAM] != null && Convert.ToBoolean(result[NetApi.DATA_RETURN_PARAM]);
			msgInfo.TimeStamp = result["timestamp"] != null ? Convert.ToInt64(result["timestamp"]) : 0;
			msgInfo.Data = result["data"];
			msgInfo.Payload = result["payload"];
		}
		else
		{
			MessageHub.inst.OnError(info.Action, info.ErrorMsg != null ? info.ErrorMsg : "bad answer");
		}
		MessageHub.inst.OnMessage(msgInfo);
	}

	/// <summary>
	/// Drops the requests still waiting and stops the downloads under way.
	/// </summary>
	public void Dispose()
	{
		_pending.Clear();
		_requesting = false;
		StopAllCoroutines();
	}
}
