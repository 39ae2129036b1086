/*
 * Runs HTTP loads through a fixed set of five LoaderHttp workers driven by the Oscillator update
 * and second events. Worker 0 is kept for one foreground request, started by RequestStart and
 * retried by RequestRetry. Workers 1 to 4 are fed on each update tick by AutoLoader from batches
 * queued through Add, with stacked batches served before the list queue. Init must run before any
 * other call, since it creates the pools, queues and workers and hooks the timers.
 */
using System.Collections;
using System.Collections.Concurrent;
using UnityEngine;
using System.Collections.Generic;

/**
 * 网络连接管理
 */
public class LoaderManager  {
	private static LoaderManager _instance;
	private ObjectPool<LoaderInfo> _infoPool;
	private ObjectPool<LoaderBatch> _batchPool;

	private List<LoaderHttp> _httpQueue;
	private List<LoaderBatch> _batchQueue;
	private Stack<LoaderBatch> _batchStack;
	private LoaderBatch _currStackBatch;
	private LoaderBatch _currRequestBatch;

	public static LoaderManager  inst
	{
		get { 
			if( _instance == null ){
				_instance  = new LoaderManager ();
			}
			return _instance; 
		}
	}

	public const int TYPE_REQUEST = 1;
	public const int TYPE_LOADER = 2;
	public const int TYPE_OTHER = 3;
	public const int TYPE_ASSET = 4;
	public const int TYPE_CONFIG = 5;

	public const int MaxResendCount = 1;
	private const int MaxHttpCount = 5;
	public void Init(){
		_infoPool = new ObjectPool<LoaderInfo> ();
		_batchPool = new ObjectPool<LoaderBatch> ();

		_batchStack = new Stack<LoaderBatch> ();
		_batchQueue = new List<LoaderBatch> ();

		_httpQueue = new List<LoaderHttp> (MaxHttpCount);
		for (int i = 0; i < MaxHttpCount; i++) {
			_httpQueue.Add (new LoaderHttp ());
		}

		Oscillator.Instance.updateEvent += AutoLoader;
		Oscillator.Instance.secondEvent += AutoRetry;
	}
		
	/// <summary>
	/// A batch with no infos is never queued; it is told through Accident, disposed and pooled at
	/// once. Otherwise its dispose event is hooked to the matching handler, so the batch leaves the
	/// stack or list on its own when it finishes.
	/// </summary>
	public void Add(LoaderBatch batch,bool useStack=false){
		if (batch.GetInfoCount () > 0) {
			if(useStack){
				batch.disposeEvent += OnStackDispose;
				_batchStack.Push (batch);
			}else{
				batch.disposeEvent += OnQueueDispose;
				_batchQueue.Add (batch);
			}
		} else {
			batch.Accident();
			batch.Dispose ();
			inst.ReleaseBatch (batch);
		}
	}

	private void OnQueueDispose(LoaderBatch batch){
		batch.disposeEvent -= OnQueueDispose;
		_batchQueue.Remove (batch);
		batch.Dispose ();
		inst.ReleaseBatch (batch);
	}

	/// <summary>
	/// Clearing _currStackBatch lets GetLoaderInfo pop the next stacked batch on a later tick.
	/// </summary>
	private void OnStackDispose(LoaderBatch batch){
		batch.disposeEvent -= OnStackDispose;
		_currStackBatch = null;
		batch.Dispose ();
		inst.ReleaseBatch (batch);
	}

	/// <summary>
	/// Only one foreground request runs at a time. It needs no current request batch and a free
	/// worker 0; otherwise an error is logged and the batch is left untouched. One info taken from
	/// the batch is sent on worker 0.
	/// </summary>
	public void RequestStart(LoaderBatch batch,bool blockScreen=true){
		if (_currRequestBatch == null && RequestEnAble) {
			_currRequestBatch = batch;
			if(blockScreen)UI.UIManager.inst.ShowSystemBlocker ("FullScreenWait", null);
			_currRequestBatch.processEvent+=OnRequestProcess;
			LoaderInfo info = _currRequestBatch.GetLoaderInfo();
			_httpQueue[0].Info = info;
			_httpQueue[0].StartHttp();
		} else {
			MessageHub.inst.OnError ("LoaderManager", "no request");
		}
	}

	private void OnRequestProcess(LoaderInfo info){
		UI.UIManager.inst.HideSystemBlocker ("FullScreenWait", null);
	}

	/// <summary>
	/// Ends the foreground request by hiding the blocker and then disposing and pooling the batch,
	/// so that RequestStart can accept a new one.
	/// </summary>
	public void ReuqestDone(){
		if (_currRequestBatch != null) {
			UI.UIManager.inst.HideSystemBlocker ("FullScreenWait", null);
			_currRequestBatch.Dispose ();
			inst.ReleaseBatch (_currRequestBatch);
			_currRequestBatch = null;
		}
	}

	/// <summary>
	/// Resends only when the info is not set to retry automatically and is not already sending.
	/// TimeOut is multiplied by SendCount, so a timeout of 10 with SendCount 2 becomes 20, and the
	/// URL is rebuilt with the same count.
	/// </summary>
	public void RequestRetry(){
		if (_currRequestBatch != null && RequestEnAble) {
			LoaderInfo info = _currRequestBatch.GetLoaderInfo();
			if(info != null && info.AutoRetry==false && info.IsSending==false){
				UI.UIManager.inst.ShowSystemBlocker("FullScreenWait", null);
				info.TimeOut *= info.SendCount;
				info.URL = NetApi.inst.ReBuildUrl(info.URL,info.SendCount);
				_httpQueue[0].Info = info;
				_httpQueue[0].StartHttp();
				return;
			}
		}
		MessageHub.inst.OnError ("LoaderManager", "no retry");
	}

	public bool RequestEnAble{
		get{ return _httpQueue[0].Info == null; }
	}

	/// <summary>
	/// Starts at index 1 so background loads never take worker 0.
	/// </summary>
	private LoaderHttp GetLoaderHttp(){
		if ( _httpQueue != null ) {
			for (int i = 1; i < _httpQueue.Count; i++) {
				if (_httpQueue [i].Info == null) {
					return _httpQueue [i];
				}
			}
		} 
		return null;
	}

	//获得一个Info
	private LoaderInfo GetLoaderInfo(){
		// The current stack batch is drained before the next one is popped, so stacked batches are
		// served last-in first-out but one at a time. When the stack yields nothing, list batches
		// are tried in the order they were added.
		if (_currStackBatch == null && _batchStack.Count > 0 ) {
			_currStackBatch = _batchStack.Pop();
		} 
		LoaderInfo info;
		if (_currStackBatch != null) {
			info = _currStackBatch.GetLoaderInfo ();
			if (info !=  null) {
				return info;
			}
		} 
		for (int i = 0; i < _batchQueue.Count; i++) {
			info = _batchQueue [i].GetLoaderInfo ();
			if (info !=  null) {
				return info;
			}
		}
		return null;
	}

	private void AutoLoader(double timestamp){
		LoaderHttp http = GetLoaderHttp ();
		if (http != null) {
			LoaderInfo info = GetLoaderInfo();
			if (info != null) {
				http.Info = info;
				http.StartHttp ();
			}
		}
	}

	/// <summary>
	/// Runs once per second and considers only infos with AutoRetry set and a SendCount of at most
	/// 1. A resend fires once more than SendCount seconds have passed since ReSendTime; with
	/// SendCount 1 and ReSendTime 100, it fires at second 102. ReSendTime is zeroed first so the
	/// resend does not repeat until it is set again.
	/// </summary>
	private void AutoRetry(int timestamp){
		for (int i = 0; i < _httpQueue.Count; i++) {
			LoaderInfo info = _httpQueue [i].Info;
			if (info == null||info.AutoRetry==false) {
				continue;
			}
			if( info.SendCount > 1 ){
				continue;
			}
			int time = info.SendCount * 1;
			if (info.ReSendTime > 0 && (timestamp - info.ReSendTime) > time) {
				info.ReSendTime = 0;
				info.TimeOut *= info.SendCount;
				info.URL = NetApi.inst.ReBuildUrl(info.URL,info.SendCount);
				_httpQueue[i].StartHttp();
			}
		}
	}

	public LoaderBatch PopBatch(){
		return _batchPool.Allocate ();
	}

	public void ReleaseBatch( LoaderBatch batch){
		_batchPool.Release (batch);
	}

	public LoaderInfo PopInfo(){
		return _infoPool.Allocate ();
	}

	public void ReleaseInfo( LoaderInfo info){
		_infoPool.Release (info);
	}

	/// <summary>
	/// Unhooks the timers and empties the pools and queues. It collects each worker's WWW trash
	/// before disposing that worker, so that ClearTrash can dispose the entries already finished.
	/// </summary>
	public void Dispose(){
		Oscillator.Instance.updateEvent -= AutoLoader;
		Oscillator.Instance.secondEvent -= AutoRetry;
		if (_infoPool != null) {
			_infoPool.Clear ();
			_infoPool = null;
		}
		if (_batchPool != null) {
			_batchPool.Clear ();
			_batchPool = null;
		}
		if (_batchQueue != null) {
			_batchQueue.Clear ();
			_batchQueue = null;
		}
		if (_batchStack != null) {
			_batchStack.Clear ();
			_batchStack = null;
		}

		if (_httpQueue != null) {
			for (int i = 0; i < _httpQueue.Count; i++) {
				totalTrashs.AddRange (_httpQueue[i].Trash);
				_httpQueue [i].Dispose ();
			}
			_httpQueue.Clear ();
			_httpQueue = null;
		}
		_currStackBatch = null;
		_currRequestBatch = null;
		ClearTrash ();
	}

	private List<WWW> totalTrashs = new List<WWW> ();
	/// <summary>
	/// Works in two passes: finished WWW objects are disposed and gathered first, then removed, so
	/// the list is not changed while it is being indexed. Unfinished ones stay for a later call.
	/// </summary>
	public void ClearTrash(){
		List<WWW> trash = new List<WWW> ();
		for (int i = 0; i < totalTrashs.Count; i++) {
			if(totalTrashs[i].isDone){
				totalTrashs[i].Dispose ();
				trash.Add (totalTrashs[i]);
			}
		}
		for (int i = 0; i < trash.Count; i++) {
			totalTrashs.Remove (trash[i]);
		}
		trash.Clear ();
	}
}
