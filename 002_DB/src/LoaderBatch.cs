/*
 * Groups LoaderInfo requests under action keys, hands idle ones to workers through GetLoaderInfo,
 * and tracks their combined progress. Each added info gets this batch's OnResult, OnFailure and
 * OnProgress, so LoaderHttp reports back here. A finished or dropped info leaves the queue and
 * raises processEvent; when the queue empties, finishedEvent and then disposeEvent fire. The
 * dictionary keeps every info after it leaves the queue, so GetResultInfo can still read results
 * until Dispose returns all of them to LoaderManager's pool.
 */
using System;
using System.Collections;

using System.Collections.Generic;
using UnityEngine;
public class LoaderBatch
{
    private int type = 0;

    public int Type
    {
        get
        {
            return type;
        }
        set
        {
            type = value;
        }
    }

    /// <summary>
    /// Counts every Add, including one that replaces an existing key, and is the divisor in
    /// UpdateProgress. It is a float so that division is not integer division.
    /// </summary>
    private float total = 0;

    private List<LoaderInfo> _infoQueue = new List<LoaderInfo>();
    private Dictionary<string, LoaderInfo> _dic = new Dictionary<string, LoaderInfo>();
    /// <summary>
    /// The latest progress per action key, as last reported by each LoaderHttp.
    /// </summary>
    private Dictionary<string, float> _progressKey = new Dictionary<string, float>();

    public event System.Action<LoaderInfo> processEvent;
    public event System.Action<LoaderBatch> finishedEvent;
    public event System.Action<LoaderBatch> disposeEvent;

    public float Progress { get; protected set; }
    public int CurrentBytes { get; protected set; }
    public int TotalBytes { get; protected set; }

    public void Add(LoaderInfo info)
    {
        if (info != null && info.Type > 0 && info.Action != null)
        {
            // A duplicate action is reported but still added: its dictionary entry is replaced,
            // while the earlier info stays in the queue.
            if (_dic.ContainsKey(info.Action))
            {
                MessageHub.inst.OnError(info.Action, "action already exists.");
            }

            info.OnResult = OnResult;
            info.OnFailure = OnFailure;
            info.OnProgress = OnProgress;

            _dic[info.Action] = info;
            _infoQueue.Add(info);
            total++;
        }
        else
        {
            MessageHub.inst.OnError("LoaderBatch", "info error.");
        }
    }

    public void Add(string key, string url, Hashtable postHt = null, bool autoRetry = true, int type = 3, bool forceEncrypt = false)
    {
        if (_dic.ContainsKey(key))
        {
            MessageHub.inst.OnError(key, "key already exists.");
        }

        // Infos come from LoaderManager's pool, and Dispose returns them through ReleaseInfo.
        LoaderInfo info = LoaderManager.inst.PopInfo();
        info.URL = url;
        info.Action = key;
        info.Type = type;
        info.ForceEncrypt = forceEncrypt;

        int timeout = 15;
        // Sets the stall timeout by type: ASSET 180, CONFIG 30, HTTP and anything else 15.
        // LoaderHttp compares it with differences of NetServerTime's ServerTimestamp, so it is in
        // the same units.
        switch (type)
        {
            case LoaderInfo.ASSET:
                timeout = 180;
                break;
            case LoaderInfo.CONFIG:
                timeout = 30;
                break;
            case LoaderInfo.HTTP:
                timeout = 15;
                break;
            default:
                timeout = 15;
                break;
        }
        info.TimeOut = timeout;

        info.AutoRetry = autoRetry;
        info.PostData = postHt;

        info.OnResult = OnResult;
        info.OnFailure = OnFailure;
        info.OnProgress = OnProgress;

        _dic[key] = info;
        _infoQueue.Add(info);

        total++;
    }

    public void AddConfig(string key, string url, Hashtable postHt = null, bool autoRetry = true)
    {
        Add(key, url, postHt, autoRetry, LoaderInfo.CONFIG, false);
    }

    public void AddAsset(string key, string url, Hashtable postHt = null, bool autoRetry = true)
    {
        Add(key, url, postHt, autoRetry, LoaderInfo.ASSET, false);
    }

    private void OnResult(LoaderHttp http)
    {
        RemoveInfo(http);
    }

    private void OnProgress(LoaderHttp http)
    {
        _progressKey[http.Info.Action] = http.Progress;
        UpdateProgress();
    }
    private void UpdateProgress()
    {
        float _tempProgress = 0;
        foreach (var item in _progressKey)
        {
            _tempProgress += item.Value;
        }

        // Averages over all added infos, not only those that have reported. For example, three
        // infos reporting 1.0, 1.0 and 0.5 give 2.5 / 3 ≈ 0.83; an info that never reported adds
        // 0.
        Progress = _tempProgress / total;
    }

    private void OnFailure(LoaderHttp http)
    {
        LoaderInfo info = http.Info;

        // Has three outcomes. Without AutoRetry, the info is reported and dropped. With AutoRetry
        // and SendCount below 1, it stays queued and ReSendTime is stamped with the server time.
        // Otherwise it is reported as "max retry" and dropped. LoaderHttp increments SendCount at
        // the start of each send.
        if (!info.AutoRetry) 
        {
            MessageHub.inst.OnError(info.Action, info.ErrorMsg);
            RemoveInfo(http);
        }
        else if (info.SendCount < 1)
        {
            MessageHub.inst.OnError(info.Action, info.ErrorMsg);
            info.ReSendTime = (int)NetServerTime.inst.ServerTimestamp;
        }
        else
        {
            MessageHub.inst.OnError(info.Action, "max retry");
            RemoveInfo(http);
        }

    }
    
    private void RemoveInfo(LoaderHttp http)
    {
        // Clears the worker flag only for HTTP infos without AutoRetry.
        if (http.Info.Type == LoaderInfo.HTTP && !http.Info.AutoRetry)
        {
            http.Info.IsWroker = false;
        }

        _infoQueue.Remove(http.Info);

        if (processEvent != null)
        {
            processEvent(http.Info);
        }

        // Detaches the info from the LoaderHttp once processEvent has seen it; the info itself
        // stays in _dic for GetResultInfo.
        http.Info = null;

        // finishedEvent always fires before disposeEvent, so completion handlers run before
        // teardown handlers.
        if (_infoQueue.Count == 0)
        {
            if (finishedEvent != null)
            {
                finishedEvent(this);
            }
            if (disposeEvent != null)
            {
                disposeEvent(this);
            }
        }

    }

    /// <summary>
    /// Raises the same completion events as RemoveInfo, but only if the queue is already empty;
    /// with infos still pending it does nothing.
    /// </summary>
    public void Accident()
    {
        if (_infoQueue.Count == 0)
        {
            if (finishedEvent != null)
            {
                finishedEvent(this);
            }
            if (disposeEvent != null)
            {
                disposeEvent(this);
            }
        }
    }

    /// <summary>
    /// 获取一个空闲的LoaderInfo
    /// </summary>
    /// <returns></returns>
    public LoaderInfo GetLoaderInfo()
    {
        LoaderInfo info = null;
        // Returns the first queued info not yet taken and marks it as taken, so each info is
        // handed out once. Null means every queued info is taken or the queue is empty.
        for (int i = 0; i < _infoQueue.Count; i++)
        {
            info = _infoQueue[i];
            if (!info.IsWroker)
            {
                info.IsWroker = true;
                return info;
            }
        }
        return null;
    }

    /// <summary>
    /// 用于获取请求的返回结果
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public LoaderInfo GetResultInfo(string key)
    {
        if (_dic.ContainsKey(key))
        {
            return _dic[key];
        }
        return null;
    }

    public int GetInfoCount()
    {
        return _infoQueue.Count;
    }

    /// <summary>
    /// 释放占用资源
    /// </summary>
    public void Dispose()
    {
        if (finishedEvent != null)
        {
            finishedEvent = null;
        }
        if (disposeEvent != null)
        {
            disposeEvent = null;
        }
        if (processEvent != null)
        {
            processEvent = null;
        }
        if (_infoQueue != null)
        {
            _infoQueue.Clear();
        }
        if (_progressKey != null)
        {
            _progressKey.Clear();
        }
        total = 0;
        if (_dic != null)
        {
            // Disposes every info ever added and returns it to the pool, including infos already
            // removed from the queue. The events are cleared first, so subscribers are no longer
            // called by this batch.
            IDictionaryEnumerator ite = _dic.GetEnumerator();
            while (ite.MoveNext())
            {
                LoaderInfo info = ite.Entry.Value as LoaderInfo;
                info.Dispose();
                LoaderManager.inst.ReleaseInfo(info);
            }
            _dic.Clear();
        }
        
    }
}
