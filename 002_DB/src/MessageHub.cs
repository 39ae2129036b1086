/*
 * Routes server messages to listeners on the update tick. Producers call OnMessage, which only
 * enqueues into a concurrent queue. On each Oscillator update, Process first drains all pending
 * history results, then dequeues at most one MessageInfo and applies it: server time and data go
 * to NetServerTime and DBManager, the payload goes to the HubPort for its action, and the callback
 * runs. HubPort also turns an action name into outgoing requests and loads through RequestManager.
 * MessageInfo objects come from a pool and return to it, so a caller must not keep one after
 * dispatch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rtm;
using System.Collections.Concurrent;


/// <summary>
/// Carries one inbound message; MessageHub pools these instances and resets each with Dispose
/// before reuse.
/// </summary>
public class MessageInfo
{
	public MessageInfo()
	{
		
	}

	private long  _time;
	public string Action {
		get { return _action; }
		set { _action=value; }
	}
	private object _data;
	private string _action;
	private object _payload;
	private string _message;
	private bool _ret;
	private Action<bool,object> _callback;

	public object Data{
		get { return _data; }
		set { _data = value; }
	}

	public object Payload{
		get { return _payload;}
		set { _payload = value; }
	}

	public string Message{
		get { return _message; }
		set { _message = value; }
	}

	/// <summary>
	/// Server time in milliseconds. A value above zero triggers the server time and data updates in
	/// PushMessage.
	/// </summary>
	public long TimeStamp {
		get { return _time;}
		set { _time = value; }
	}

	public bool Ret{
		get { return _ret; }
		set { _ret = value; }
	}

	public Action<bool,object> Callback{
		get { return _callback; }
		set { _callback = value; }
	}

	public void Dispose()
    {
		_time = 0;
        _data = null;
        _action = null;
		_payload = null;
		_ret = false;
		_callback = null;
		_message = null;
    }
}
/// <summary>
/// One channel per action name. Listeners subscribe with AddEvent and receive each payload
/// dispatched for that action, and the send methods pass the action on to RequestManager.
/// </summary>
public class HubPort
{
    private string _action;
    public HubPort( string action )
    {
        _action = action;
    }

    private event Action<object> messageEvent;

	/// <summary>
	/// Does nothing when no listener is subscribed.
	/// </summary>
	public void MergeMessage( object resData)
    {
        if (messageEvent!=null)
        {
            messageEvent(resData);
        }
    }

    public void AddEvent( Action<object> func)
    {
        messageEvent += func;
    }
    public void RemoveEvent( Action<object> func)
    {
        messageEvent -= func;
    }
	public void SendRequest(Hashtable postData=null,Action<bool,object> callback=null, bool blockScreen=true)
	{
        RequestManager.inst.SendRequest(Action, postData, callback, blockScreen);
	}

    /// <summary>
    /// 发送网络请求 
    /// </summary>
    /// <param name="callback">回调函数 (bool 是否成功) </param>
    /// <param name="args">参数列表 偶数为Key 奇数为Value</param>
	public void SendRequest(Action<bool,object> callback,params string[] args){
		// Keys and values alternate, so an odd count is rejected with a log and nothing is sent.
		// For example, "id","7","n","2" becomes {id:7, n:2}. A repeated key makes Hashtable.Add
		// throw.
		if (args != null && (args.Length % 2) == 1) {
			UnityEngine.Debug.LogError ("Argument list must be even");
			return;
		}
		Hashtable postData = new Hashtable ();
		if (args != null) {
			for (int i = 0; i < args.Length; i += 2)
				postData.Add (args [i], args [i + 1]);
		}
		// Goes through the overload whose blockScreen defaults to true.
		SendRequest (postData, callback);
	}

    public  void SendLoader(Hashtable postData = null, Action<bool, object> callback = null, bool autoRetry = true, bool useStack = false)
    {
        RequestManager.inst.SendLoader(Action, postData, callback, autoRetry, useStack);
    }

    public void Dispose()
    {
        _action = null;
        messageEvent = null;
    }
    public string Action
    {
        get { return _action; }
    }
}
public class MessageHub 
{
    private static MessageHub _instance;
    private Dictionary<string,HubPort> _dic = new Dictionary<string,HubPort>(512);
	private ObjectPool<MessageInfo> _mInfoPool;
    private ConcurrentQueue<MessageInfo> _recordQueue;
    private ConcurrentQueue<HistoryMsgReslut> _historyMsgQueue;
    public bool showMsgBody = true;


    /// <summary>
    /// Holds a history-query callback together with its result, so the callback can run later on
    /// the update tick instead of where the result arrived.
    /// </summary>
    public class HistoryMsgReslut
    {
        public Action<Rtm.Connection.MsgResult> callback;
        public Rtm.Connection.MsgResult param;
        public  HistoryMsgReslut()
        {
            
        }
        public  void Call()
        {
            if (callback != null)
            {
                callback(param);
            }
            
        }
        public  void Dispose()
        {
            callback = null;
            param= null;
        }
    }



    public static MessageHub  inst
    {
        get {
            if (_instance == null)
            {
                _instance = new MessageHub();
            }
            return _instance; 
        }
    }

    public  void Init()
    {
        Oscillator.Instance.updateEvent += Process;
		_mInfoPool = new ObjectPool<MessageInfo>();
        _recordQueue = new ConcurrentQueue<MessageInfo>();
        _historyMsgQueue = new ConcurrentQueue<HistoryMsgReslut>();
    }

    /// <summary>
    /// Only one queued message is handled per update, so a burst of N messages takes N ticks to
    /// dispatch. History results have no such limit.
    /// </summary>
    private void Process(double timestamp){
        ProcessHistoryMessage();
        if (this._recordQueue == null)
        {
            return;
        }

        MessageInfo msgInfo;
        if(_recordQueue.TryPeek(out msgInfo)){
            MessageInfo _msgInfo;
            if (_recordQueue.TryDequeue(out _msgInfo))
            {
                PushMessage(_msgInfo);
            }
		}
    }
    private void ShowMessageLog(MessageInfo msg)
    {
    }

    /// <summary>
    /// The order matters: the data store, listeners and callback all read the message before it is
    /// released, and releasing last means no step reads a reset instance. Dividing by 1000d turns
    /// 1500 ms into 1.5 seconds.
    /// </summary>
    private void PushMessage(MessageInfo msgInfo )
    {
        ShowMessageLog(msgInfo);
        if (msgInfo.TimeStamp > 0)
        {
            NetServerTime.inst.SetServerTime(msgInfo.TimeStamp / 1000d);
            if (msgInfo.Data!=null)
            {
               DB.DBManager.inst.ReciveDatas(msgInfo.Data,msgInfo.TimeStamp);                
            }
        }

        if (msgInfo.Action!=null)
        {
            GetPortByAction( msgInfo.Action ).MergeMessage (msgInfo.Payload);
        }

        if (msgInfo.Callback!=null)
        {
            msgInfo.Callback( msgInfo.Ret, msgInfo.Payload);
        }

        ReleaseMsgInfo (msgInfo);
    }

    public  void OnMessage(MessageInfo msgInfo)
    {
        if (msgInfo != null)
        {
            _recordQueue.Enqueue(msgInfo);
        }
        else
        {
            OnError("OnMessage", "msgInfo is null");
        }
    }

    public  void OnError(string action,string error)
    {

        D.error(string.Format("<color=#ffd700>[ MessageHub ] {0}, {1}</color>", action, error) ,new object[0]);
    }

    public  MessageInfo PopMsgInfo()
    {
		return _mInfoPool.Allocate ();
    }

    public  void ReleaseMsgInfo(MessageInfo msgInfo)
    {
		msgInfo.Dispose ();
		_mInfoPool.Release (msgInfo);
    }

    /// <summary>
    /// Ports are created on first lookup and kept, so listeners added before any message arrives
    /// still get later messages for that action.
    /// </summary>
    public HubPort GetPortByAction( string action )
    {
        if (!_dic.ContainsKey(action))
        {
            _dic [action] = new HubPort (action);
        }
        return _dic [action];
    }

    /// <summary>
    /// After this the queues are null, so Process and ProcessHistoryMessage return early, while
    /// OnMessage and PushHistoryResult need Init to run again before use.
    /// </summary>
    public void Dispose()
    {
        Oscillator.Instance.updateEvent -= Process;
        IDictionaryEnumerator it = (IDictionaryEnumerator)_dic.GetEnumerator();
        while (it.MoveNext())
        {
            (it.Entry.Value as HubPort).Dispose();
        }
        _dic.Clear();
		if (_mInfoPool != null) {
			_mInfoPool.Clear ();
			_mInfoPool = null;
		}
        _recordQueue = null;
        _historyMsgQueue = null;
    }


    public void PushHistoryResult( HistoryMsgReslut result)
    {
        if (result!=null)
        {
            this._historyMsgQueue.Enqueue(result);
        }
    }

    /// <summary>
    /// Drains every queued result in one call, running each one and then clearing it.
    /// </summary>
    private void ProcessHistoryMessage()
    {
        if (_historyMsgQueue == null)
        {
            return;
        }
      
        HistoryMsgReslut reslut;
        while (_historyMsgQueue.TryDequeue(out reslut))
        {
            if (reslut != null)
            {
                reslut.Call();
                reslut.Dispose();
            }
            
        }

    }
}
