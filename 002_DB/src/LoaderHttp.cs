/*
 * Runs one LoaderInfo as a WWW request in a coroutine. It encodes PostData, picks headers, and
 * polls until the request is done or stalled past TimeOut. It then records timing and sizes and
 * calls the info's OnProgress, OnResult or OnFailure with itself. Info must be set before
 * StartHttp, and the LoaderBatch callbacks read http.Info and may set it to null. A WWW abandoned
 * on timeout is kept in Trash instead of being disposed, and Dispose only clears that list.
 */
using System;
using System.Collections;

using System.Collections.Generic;
using UnityEngine;
public class LoaderHttp
{
    private int _sendTime;
    private LoaderInfo _info;

    public void StartHttp()
    {
        if (_info != null)
        {
            RequestManager.inst.BeginCoroutine(HttpEnum());
        }
        else
        {
            MessageHub.inst.OnError("LoaderHttp", "info is null");
        }
    }

    public float Progress { get; set; }

    private List<WWW> trash = new List<WWW>();
    public List<WWW> Trash { get { return trash; } }

    public void Dispose()
    {
        trash.Clear();
    }

    System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
    // 核心思路,获取一个LoaderInfo对象，编码数据，开始网络请求，解码请求结果，结果回调
    private IEnumerator HttpEnum()
    {
        // Per-attempt state is set first: SendCount counts attempts for the batch's retry rule,
        // while IsSending and IsTimeOut describe this attempt only.
        _info.SendCount++;
        _info.IsSending = true;
        _info.IsTimeOut = false;
        _sendTime = (int)NetServerTime.inst.ServerTimestamp;

        watch.Reset();
        watch.Start();

        byte[] postData = null;
        if (_info.PostData != null)
        {
            if (_info.Type == LoaderInfo.HTTP)
            {
                // HTTP bodies carry the current sequence number. CompleteHandler advances it only
                // after a successful response, so a failed request is resent with the same seq.
                _info.PostData["seq"] = NetApi.inst.SeqNum;
            }
            postData = Encryptor.LoaderEncode(_info);
            _info.RequestSize = postData.Length;
        }

        WWW www = null;
        Progress = 0;
        // Uses the same NeedEncrypt test as Encryptor.LoaderEncode, so an encrypted body always
        // goes with EncryptHeaders. An unencrypted ASSET request sends no custom headers.
        if (Encryptor.NeedEncrypt(_info))
        {
            www = new WWW(_info.URL, postData, NetApi.inst.EncryptHeaders);
        }
        else
        {
            if (_info.Type == LoaderInfo.ASSET)
            {
                www = new WWW(_info.URL, postData);

            }
            else if (_info.Type == LoaderInfo.CONFIG)
            {
                www = new WWW(_info.URL, postData, NetApi.inst.ConfigHeaders);
            }
            else
            {
                www = new WWW(_info.URL, postData, NetApi.inst.Headers);
            }
        }

        int startTimeOut = 0;
        // Detects stalls: while progress is unchanged, startTimeOut holds the server time when it
        // stopped moving, and any change resets it to 0. With TimeOut 15 and progress stuck from
        // timestamp 1000, the request fails once the timestamp passes 1015. A TimeOut of 0 or less
        // disables the check.
        while (!www.isDone)
        {
            if (www.progress == Progress)
            {
                if (startTimeOut == 0)
                {
                    startTimeOut = NetServerTime.inst.ServerTimestamp;
                }
                else
                    if (_info.TimeOut > 0 && NetServerTime.inst.ServerTimestamp - startTimeOut > _info.TimeOut)
                    {
                        _sendTime = 0;
                        _info.IsTimeOut = true;
                        _info.IsSending = false;
                        _info.ResponseSize = 0;
                        _info.ResData = null;
                        _info.ResponStatus = "TimeOut";
                        SaveQuestData(_info.Action,_info.URL, _info.ResponStatus, _info.DurationTime, _info.RequestSize, _info.ResponseSize);
                        FaultHandler("timeout time is" + _info.TimeOut);
                        // The timed-out WWW goes to Trash rather than being disposed, and the
                        // coroutine ends without reaching the completion code below.
                        trash.Add(www);
                        yield break;
                    }
            }
            else
            {
                startTimeOut = 0;
                Progress = www.progress;
                ProgressHandler();
            }

            yield return null;

            
        }

        // DurationTime is the stopwatch time since this send started, in milliseconds.
        _info.DurationTime = (int)watch.ElapsedMilliseconds;
        ProgressHandler();
        _sendTime = 0;
        _info.IsSending = false;
        if (www.isDone)
        {
            // STATUS holds the HTTP status line, and its second space-separated token is kept, so
            // "HTTP/1.1 200 OK" yields "200". ResponseSize is set only when this header is
            // present.
            if (www.responseHeaders != null && www.responseHeaders.ContainsKey("STATUS"))
            {
                string status = www.responseHeaders["STATUS"];
                string[] items = status.Split(' ');
                if (items.Length > 1)
                {
                    status = items[1];
                }
                _info.ResponStatus = status;
                _info.ResponseSize = www.bytes.Length;
            }
        }
        else
        {
            _info.ResponStatus = "UnknownError";
        }

        SaveQuestData(_info.Action, _info.URL, _info.ResponStatus, _info.DurationTime, _info.RequestSize, _info.ResponseSize);
        if (www == null || !www.isDone)
        {
            FaultHandler("unknown error");
        }
        else if (!string.IsNullOrEmpty(www.error))
        {
            FaultHandler(www.error);
        }
        else
        {
            CompleteHandler(www.bytes);
        }
        www.Dispose();
    }

    private void SaveQuestData(string action,string httpUrl, string httpStatus, int httpLatency, int requestSize, int responseSize)
    {
        // Nothing is reported without a status.
        if (httpStatus == null)
            return;

        // Reports the request to the SDK's monitoring tracer only when the SDK is installed.
        if (Funplus.FunplusSdk.Instance.IsSdkInstalled())
        {
            Funplus.FunplusRum.GetIntance().TraceServiceMonitoring(action, httpUrl, httpStatus, httpLatency, requestSize, responseSize);
        }
    }

    /// <summary>
    /// 进度回调
    /// </summary>
    private void ProgressHandler()
    {
        if (_info != null && _info.OnProgress != null)
        {
            _info.OnProgress(this);
        }
    }

    /// <summary>
    /// 成功回调
    /// </summary>
    /// <param name="bytes"></param>
    private void CompleteHandler(byte[] bytes)
    {
        if (_info != null && _info.OnResult != null)
        {
            // The sequence number advances only when a result callback exists, so a request
            // without OnResult leaves it unchanged.
            if(_info.Type == LoaderInfo.HTTP)
            {
                NetApi.inst.SeqNum ++;
            }
            // The body is passed through Utils.DecodeByGzip before OnResult, and
            // Encryptor.LoaderDecode later reads the stored result.
            _info.ResData = Utils.DecodeByGzip(bytes);
            _info.OnResult(this);
        }
    }

    /// <summary>
    /// 失败回调
    /// </summary>
    /// <param name="error"></param>
    private void FaultHandler(string error)
    {
        if (_info != null && _info.OnFailure != null)
        {
            // ErrorMsg is set and ResData cleared before OnFailure, which LoaderBatch reads to
            // report the error.
            _info.ErrorMsg = error;
            _info.ResData = null;
            _info.OnFailure(this);
        }
    }



    public LoaderInfo Info
    {
        get
        {
            return _info;
        }
        set
        {
            _info = value;
        }
    }
}
