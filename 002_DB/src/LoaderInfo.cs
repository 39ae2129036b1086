/*
 * Holds the state of one load: target URL and action, post data, timeout and resend counters,
 * response bytes and status, and the callbacks fired on result, failure and progress. Instances
 * are handed out and taken back through LoaderManager's PopInfo and ReleaseInfo. Dispose returns
 * most fields to their defaults so that a reused instance starts empty.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Concurrent;

/**
 * 网络请求数据
 */
public class LoaderInfo  {
	/// <summary>
	/// Type codes copied from LoaderManager so callers can tag an info without naming the manager:
	/// HTTP is 1, ASSET 4 and CONFIG 5.
	/// </summary>
	public const int HTTP = LoaderManager.TYPE_REQUEST;
	public const int ASSET = LoaderManager.TYPE_ASSET;
	public const int CONFIG = LoaderManager.TYPE_CONFIG;

	private string _url;
	private string _action;
	private string _errorMsg;
	private int _type;
	private int _timeout;
	private int _sendCount;
	private int _reSendTime;
	private bool _autoRetry;
	private bool _isWorker;
	private bool _isSending;
	private bool _forceEncrypt;
	private Hashtable _postData;
	private byte[] _resData;
	private Action<LoaderHttp> _onResult;
	private Action<LoaderHttp> _onFailure;
	private Action<LoaderHttp> _onProgress;
	private Action<bool,object> _onCallback;
	public LoaderInfo()
	{

	}

	public string URL
	{
		get { return _url; }
		set {
			_url = value;
		}
	}

    public string Action
    {
        get { return _action; }
		set { _action=value;}
    }

	public bool IsTimeOut{
		get;
		set;
	}

	public string ErrorMsg{
		get { return _errorMsg; }
		set { _errorMsg = value;}
	}

	public int Type{
		get { return _type; }
		set { _type = value; }
	}

	public int TimeOut{
		get { return _timeout; }
		set { _timeout = value; }
	}
	
	/// <summary>
	/// Number of sends so far. LoaderManager multiplies TimeOut by it on a resend and skips
	/// automatic retries once it exceeds 1.
	/// </summary>
	public int SendCount{
		get { return _sendCount; }
		set { _sendCount = value;}
	}

	/// <summary>
	/// Second count read by LoaderManager.AutoRetry. Zero means no resend is pending; a positive
	/// value is compared against the current second.
	/// </summary>
	public int ReSendTime{
		get { return _reSendTime;}
		set { _reSendTime = value;}
	}

	public bool AutoRetry{
		get { return _autoRetry;}
		set { _autoRetry = value;}
	}

	public bool IsWroker{
		get { return _isWorker;}
		set { _isWorker = value;}
	}

	public bool IsSending{
		get { return _isSending;}
		set { _isSending = value;}
	}

	public bool ForceEncrypt{
		get { return _forceEncrypt;}
		set { _forceEncrypt = value;}
	}

	public Hashtable PostData{
		get { return _postData;}
		set { _postData = value;}
	}

	public byte[] ResData{
		get { return _resData;}
		set { _resData = value;}
	}

	public Action<LoaderHttp> OnResult{
		get { return _onResult;}
		set { _onResult = value;}
	}

	public Action<LoaderHttp> OnFailure{
		get { return _onFailure;}
		set { _onFailure = value;}
	}

	public Action<LoaderHttp> OnProgress{
		get { return _onProgress;}
		set { _onProgress = value;}
	}

	public Action<bool,object> OnCallback{
		get { return _onCallback;}
		set { _onCallback = value;}
	}

	public int TotalBytes{
		get;
		set;
	}

	public int CurrentBytes{
		get;
		set;
	}

	public string ResponStatus{
		get;
		set;
	}

	public int RequestSize{
		get;
		set;
	}

	public int ResponseSize{
		get;
		set;
	}

	public int DurationTime{
		get;
		set;
	}

	/// <summary>
	/// Resets every backing field and the request and response metrics. IsTimeOut, TotalBytes and
	/// CurrentBytes are auto-properties not touched here, so they carry over into the next use of a
	/// pooled instance.
	/// </summary>
	public void Dispose()
	{
		DurationTime = 0;
		ResponStatus = null;
		RequestSize = 0;
		ResponseSize = 0;

		_url= null;
		_type = 0;
		_timeout = 0;
		_sendCount = 0;
		_reSendTime = 0;
		_action = null;
		_isWorker = false;
		_autoRetry = false;
		_isSending = false;
		_postData = null;
		_errorMsg = null;
		_resData = null;
		_onResult = null;
		_onFailure = null;
		_onCallback = null;
		_onProgress = null;
		_forceEncrypt = false;
	}
	

}
