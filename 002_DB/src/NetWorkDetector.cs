/*
 * Watches device reachability and the push connection, and turns failures into modal error boxes
 * with retry, restart or quit choices. Init subscribes Check to the per-tick update event and to
 * the push manager's connection, error and kick-out callbacks; Dispose removes them. Check polls
 * reachability every 3 s and raises the lose, recache and changed events. Every 1 s it also runs
 * CheckNetworkState, which drives reconnect attempts and the reconnect popup. _showRestartPop is
 * shared by the restart and quit boxes, so only the first of them is shown, and StopCheck suspends
 * all polling while the reconnect popup is open.
 */
using Funplus;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class NetWorkDetector
{
    /// <summary>
    /// Seconds of Time.time between reachability polls in Check.
    /// </summary>
    public const float NetworkCheckInterval = 3.0f;
    /// <summary>
    /// Seconds of Time.time between CheckNetworkState runs in Check.
    /// </summary>
    public const float ConnectionCheckInterval = 1.0f;

    /// <summary>
    /// GetNetWorkState returns None for any reachability value it does not map; both None and
    /// NotReachable count as no network.
    /// </summary>
    public enum NetWorkState
    {
        None,
        NotReachable,
        WIFI,
        CarrierData,
    }

    /// <summary>
    /// Raised by Check when reachability drops from WIFI or CarrierData to NotReachable, after
    /// CurrentNetWork has been updated.
    /// </summary>
    public event Action OnLoseNetWork;
    /// <summary>
    /// Invoked first in RetryAgain, when the user presses retry on the box opened by RetryTip.
    /// </summary>
    public event Action OnLoseNetWorkHandler;
    /// <summary>
    /// Raised by Check when reachability returns from NotReachable, before CurrentNetWork is
    /// updated, so handlers still read the old state.
    /// </summary>
    public event Action OnRecacheNetWork;

    private static NetWorkDetector m_Instance;
    /// <summary>
    /// Created on first access; Init must still be called to subscribe to the update and push
    /// callbacks.
    /// </summary>
    public static NetWorkDetector Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new NetWorkDetector();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Set while the box from RetryTip is open, so later calls only queue their handler; cleared in
    /// RetryAgain.
    /// </summary>
    private bool displayTip = false;

    /// <summary>
    /// Raised after either transition that Check records. A switch between WIFI and CarrierData, or
    /// to or from None, is not recorded and raises nothing.
    /// </summary>
    public event Action OnNetWorkStateChanged;

    NetWorkState _currentNetWork;
    public NetWorkState CurrentNetWork
    {
        get
        {
            return _currentNetWork;
        }
        // Every assignment also sets IsNetworkAvailable, whose setter notifies the push manager of
        // disconnection whenever the value is false, even if the state did not change.
        protected set
        {
            _currentNetWork = value;

            if (_currentNetWork == NetWorkState.NotReachable || _currentNetWork == NetWorkState.None)
            {
                IsNetworkAvailable = false;
            }
            else
            {
                IsNetworkAvailable = true;
            }
        }
    }

    private Dictionary<int, Action> _tipHandlers = new Dictionary<int, Action>();
    private int tipIndex = 0;
    private int currentIndex = 0;
    private List<System.Action> tipsHandler = new List<Action>();
    private float TIME = 4f;

    /// <summary>
    /// Starting as NotReachable means the first poll that sees WIFI or CarrierData raises
    /// OnRecacheNetWork and OnNetWorkStateChanged; the assignment also notifies the push manager of
    /// disconnection.
    /// </summary>
    public void Init()
    {
        AddEventHandler();
        CurrentNetWork = NetWorkState.NotReachable;
        _connectionInited = false;
        displayTip = false;
        _showRestartPop = false;
        _showReConnectRTMPop = false;
        _loseFocusTime = -1;
        StopCheck = false;
        loseConnectionTime = 0;
    }

    /// <summary>
    /// Resets the popup, focus and reconnect flags so a later Init starts fresh; the poll timers
    /// and CurrentNetWork keep their values.
    /// </summary>
    public void Dispose()
    {
        _loseFocusTime = -1;
        _showRestartPop = false;
        _showReConnectRTMPop = false;

        _connectionInited = false;
        displayTip = false;
        RemoveEventHandler();
        _tipHandlers.Clear();
        tipIndex = 0;
        currentIndex = 0;
        loseConnectionTime = 0;
    }

    private void AddEventHandler()
    {
        PushManager.inst.ConnectCallback += new System.Action<bool>(ConnectionCallbackHandler);
        // From here on, Check runs on every update tick of the oscillator.
        Oscillator.Instance.updateEvent += Check;

        PushManager.inst.ConsistentErrorCallback += OnConsistentError;
        PushManager.inst.OnKickedOutCallback += new Action(OnKickOutHandler);
    }

    private void OnKickOutHandler()
    {
        string title = ScriptLocalization.Get("network_error_title", false);
        string message = ScriptLocalization.Get("session_terminated_another_device_log_in_description", false);
        // The quit box is shown before logout; if a restart or quit box is already up, only the
        // logout happens.
        QuitGame(title, message);
        AccountManager.Instance.LogoutNow();
    }

    private void RemoveEventHandler()
    {
        Oscillator.Instance.updateEvent -= Check;
        PushManager.inst.ConsistentErrorCallback -= OnConsistentError;
        // A new delegate for the same instance method compares equal, so this removes the handler
        // that AddEventHandler added.
        PushManager.inst.ConnectCallback -= new System.Action<bool>(ConnectionCallbackHandler);
        PushManager.inst.OnKickedOutCallback -= new Action(OnKickOutHandler);
    }

    /// <summary>
    /// Read by SendData2RUM on each Check. Zero means nothing to report, a positive value is
    /// reported as a success with that delay, and a negative one as a failure with delay 0.
    /// </summary>
    public int RTM_TIME { get; set; }

    void SendData2RUM()
    {
        if (RTM_TIME == 0)
        {
            return;
        }

        // In the editor this returns before the reset below, so a nonzero RTM_TIME stays set.
        if (Application.isEditor)
        {
            return;
        }

        string result = "success";
        if (RTM_TIME < 0)
        {
            result = "fail";
        }

        int delay = (RTM_TIME > 0) ? RTM_TIME : 0;

        ArrayList arr = NetApi.inst.PushSystemHosts;
        string host = string.Empty;
        // The first push host is reported as the target, or an empty string when the list is
        // empty.
        if (arr.Count > 0)
        {
            host = arr[0].ToString();
        }

        if (global::Funplus.FunplusSdk.Instance.IsSdkInstalled())
        {
            FunplusRum.GetIntance().TraceServiceMonitoring("RTM", host, result, delay, 0, 0);
        }

        // Reset so that each value is reported only once.
        RTM_TIME = 0;
    }

    private void OnConsistentError()
    {
        D.error("[RTM] RTM Close");
        // A consistent push error goes straight to the restart box, with no retry.
        this.RestartGame();
    }

    /// <summary>
    /// While true, Check does nothing at all, SendData2RUM included. It is set by
    /// ShowRetryConnectRTMPopup and by the focus-based restart.
    /// </summary>
    bool StopCheck { get; set; }

    /// <summary>
    /// The time argument is not read; both intervals use Time.time. A last-check time of -1 makes
    /// the first call run both checks at once.
    /// </summary>
    private void Check(double time)
    {
        if (StopCheck)
        {
            return;
        }
        if (_networkLastCheckTime < 0 || Time.time - _networkLastCheckTime > NetWorkDetector.NetworkCheckInterval)
        {
            _networkLastCheckTime = Time.time;

            NetWorkState currentNetWork = GetNetWorkState();
            // Only two transitions are applied: NotReachable to WIFI or CarrierData, and WIFI or
            // CarrierData to NotReachable. Any other difference leaves CurrentNetWork unchanged,
            // so the same difference is seen again on the next poll.
            if (this.CurrentNetWork != currentNetWork)
            {
                if (CurrentNetWork == NetWorkState.NotReachable)
                {
                    if (currentNetWork == NetWorkState.WIFI || currentNetWork == NetWorkState.CarrierData)
                    {
                        if (OnRecacheNetWork != null)
                        {
                            OnRecacheNetWork();
                        }
                        CurrentNetWork = currentNetWork;
                        if (OnNetWorkStateChanged != null)
                        {
                            OnNetWorkStateChanged();
                        }
                    }
                }
                else if (CurrentNetWork == NetWorkState.CarrierData || CurrentNetWork == NetWorkState.WIFI)
                {
                    if (currentNetWork == NetWorkState.NotReachable)
                    {
                        CurrentNetWork = currentNetWork;
                        if (OnLoseNetWork != null)
                        {
                            OnLoseNetWork();
                        }
                        if (OnNetWorkStateChanged != null)
                        {
                            OnNetWorkStateChanged();
                        }
                    }
                }
            }
        }

        // Runs on its own 1 s timer, independent of the reachability poll above.
        if (_connectionLastCheckTime < 0 || Time.time - _connectionLastCheckTime > NetWorkDetector.ConnectionCheckInterval)
        {
            _connectionLastCheckTime = Time.time;
            CheckNetworkState();
        }

        SendData2RUM();
    }

    NetWorkState GetNetWorkState()
    {
        NetWorkState currentNetWork = NetWorkState.None;
        switch (Application.internetReachability)
        {
            case NetworkReachability.NotReachable:
                currentNetWork = NetWorkState.NotReachable;
                break;
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                currentNetWork = NetWorkState.CarrierData;
                break;
            // A local area network connection is treated as WIFI.
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                currentNetWork = NetWorkState.WIFI;
                break;
            default:
                break;
        }
        return currentNetWork;
    }

    /// <summary>
    /// Ignored while a restart or quit box is open. Each distinct handler is queued once. Only the
    /// first call opens the box; later calls while it is open just add their handler, which
    /// RetryAgain runs on retry.
    /// </summary>
    public void RetryTip(Action handler)
    {
        if (this._showRestartPop)
        {
            return;
        }
        if (!tipsHandler.Contains(handler))
        {
            tipsHandler.Add(handler);
        }

        if (!displayTip)
        {
            displayTip = true;

            string message = ScriptLocalization.Get("network_error_description", false);
            string title = ScriptLocalization.Get("network_error_title", false);
            string retryButton = ScriptLocalization.Get("network_error_try_again_button", false);
            string quitButton = ScriptLocalization.Get("network_error_send_feedback_button", false);
            Action feedback = FeedBack;
            quitButton = ScriptLocalization.Get("network_error_exit_game", false);
            // The tutorial stays paused while the box is up; RetryAgain resumes it.
            TutorialManager.Instance.Pause();
            // The retry button and the box's third callback both run RetryAgain; the other button
            // quits the application.
            UIManager.inst.ShowNetErrorBox(title, message, retryButton, quitButton, NetErrorBlocker.ButtonState.OK_Alternative, RetryAgain, QuitGame, RetryAgain);
        }
    }

    /// <summary>
    /// Opens the box only if no restart or quit box has been shown. _showRestartPop is not cleared
    /// here, so further calls are ignored until Init or Dispose.
    /// </summary>
    public void RestartGame(string tip)
    {
        if (!this._showRestartPop)
        {
            this._showRestartPop = true;
            string message = tip;
            string title = ScriptLocalization.Get("network_error_title", false);
            string restartButton = ScriptLocalization.Get("network_error_reestablish_connection_button", false);
            string quitButton = ScriptLocalization.Get("network_error_send_feedback_button", false);
            Action feedback = FeedBack;
            TutorialManager.Instance.Pause();
            // Every callback marks a restart, so the box cannot be left without restarting.
            UIManager.inst.ShowNetErrorBox(title, message, restartButton, quitButton, NetErrorBlocker.ButtonState.OK_CENTER, MarkRestartGame, MarkRestartGame, MarkRestartGame);
        }
    }

    public void RestartGame()
    {
        string message = ScriptLocalization.Get("network_error_description", false);
        // Uses the generic network error text as the message.
        this.RestartGame(message);
    }

    public void QuitGame(string title, string tip)
    {
        // Shares the _showRestartPop guard with RestartGame, so whichever of them is called first
        // wins.
        if (!this._showRestartPop)
        {
            this._showRestartPop = true;
            string message = tip;

            TutorialManager.Instance.Pause();
            string QuitBtn = ScriptLocalization.Get("network_error_exit_game", false);
            // The second label is empty and every callback quits the application.
            UIManager.inst.ShowNetErrorBox(title, message, QuitBtn, string.Empty, NetErrorBlocker.ButtonState.OK_CENTER, QuitGame, QuitGame, QuitGame);
        }
    }

    public void RestartOrQuitGame(string tip)
    {
        // Same guard as RestartGame. The main button marks a restart, while the other button and
        // the third callback quit.
        if (!this._showRestartPop)
        {
            this._showRestartPop = true;
            string message = tip;
            string title = ScriptLocalization.Get("network_error_title", false);
            string restartButton = ScriptLocalization.Get("network_error_reestablish_connection_button", false);
            string quitButton = ScriptLocalization.Get("network_error_exit_game", false);
            TutorialManager.Instance.Pause();
            UIManager.inst.ShowNetErrorBox(title, message, restartButton, quitButton, NetErrorBlocker.ButtonState.OK_Alternative, MarkRestartGame, QuitGame, QuitGame);
        }
    }

    void MarkRestartGame()
    {
        GameEngine.Instance.MarkRestartGame();
    }

    /// <summary>
    /// The tutorial is resumed and displayTip cleared before the queued handlers run. A handler
    /// that fails again can then call RetryTip and open a new box, and its handler stays queued
    /// in tipsHandler for that box.
    /// </summary>
    void RetryAgain()
    {
        TutorialManager.Instance.Resume();
        if (OnLoseNetWorkHandler != null)
        {
            OnLoseNetWorkHandler.Invoke();
        }
        displayTip = false;
        if (tipsHandler.Count > 0)
        {
            // The queue is copied and cleared before any handler runs, so a handler that calls
            // RetryTip adds to the fresh queue rather than to the list being walked.
            List<Action> handlers = new List<Action>(tipsHandler);
            tipsHandler.Clear();
            for (int i = 0; i < handlers.Count; i++)
            {
                handlers[i]();
            }
        }
    }

    void QuitGame()
    {
        Application.Quit();
    }

    void FeedBack()
    {
        Application.Quit();
    }

    bool _isNetworkAvailable = false;
    public bool IsNetworkAvailable
    {
        get
        {
            return _isNetworkAvailable;
        }
        set
        {
            // The stored value changes only on a difference, but a false value notifies the push
            // manager on every assignment.
            if (_isNetworkAvailable != value)
            {
                _isNetworkAvailable = value;
            }

            if (!value)
            {
                // Notice PushManager that disconnection
                PushManager.inst.NotifyDisconnect();
            }
        }
    }

    bool _isConnectionAvailable = false;

    public bool IsConnectionAvailable
    {
        get
        {
            return _isConnectionAvailable;
        }
        set
        {
            // Only a change to true clears the reconnect count and time, so the next TryReconnect
            // starts again from its first attempt.
            if (_isConnectionAvailable != value)
            {
                _isConnectionAvailable = value;
                if (value)
                {
                    ClearReconnectInfo();
                }
            }
        }
    }
    
    /// <summary>
    /// Reconnect attempts since the last ClearReconnectInfo, limited by retryMaxCount.
    /// </summary>
    int _reconnectCount = 0;
    /// <summary>
    /// False until the first push connection callback; CheckNetworkState does nothing before then.
    /// </summary>
    bool _connectionInited = false;

    float _networkLastCheckTime = -1f;
    float _connectionLastCheckTime = -1f;
    /// <summary>
    /// Now values (whole seconds since startup) of the last focus gain and loss; -1 means not set.
    /// </summary>
    int _focusTime = -1;
    int _loseFocusTime = -1;
    /// <summary>
    /// Guards ShowRetryConnectRTMPopup so that only one reconnect popup is open at a time.
    /// </summary>
    bool _showReConnectRTMPop = false;
    bool _showRestartPop = false;
    /// <summary>
    /// Time.realtimeSinceStartup of the last reconnect attempt, or -1 when none is pending;
    /// attempts are spaced more than 20 s apart.
    /// </summary>
    float _reconnectTime = -1f;

    /// <summary>
    /// Seconds. It is the focus-loss limit in CheckNetworkState and the popup age limit in
    /// OnTryReconnectConfirm; beyond it a restart is marked.
    /// </summary>
    int restartTime = 120;
    int loseConnectionTime = -1;
    /// <summary>
    /// On gain, asks the push manager to sync its state and stamps _focusTime. On loss, stamps
    /// _loseFocusTime and clears reconnect info so attempts start over after return.
    /// </summary>
    public void OnApplicationFocus(bool state)
    {
        if (state)
        {
            if (PushManager.inst != null)
            {
                PushManager.inst.SyncConnectionState();
            }
            _focusTime = Now;
        }
        else
        {
            _focusTime = -1;
            _loseFocusTime = Now;
            ClearReconnectInfo();
        }
    }

    public void ConnectionCallbackHandler(bool state)
    {
        _connectionInited = true;
        IsConnectionAvailable = state;
    }

    public void CheckNetworkState()
    {
        if (_connectionInited)
        {
            // Restarts when focus came back less than 3 s ago after a loss longer than
            // restartTime. Example: focus is lost at Now 100 and regained at 300; a check at 301
            // gives 1 < 3 and 201 > 120, so polling stops and a restart is marked. _loseFocusTime
            // is not reset on regain.
            if ((_focusTime > 0 && Now - _focusTime < 3) && (_loseFocusTime > 0 && Now - _loseFocusTime > restartTime))
            {
                this.StopCheck = true;
                this.MarkRestartGame();
                return;
            }
            // With the network up but no connection, a reconnect is tried at most every 20 s. With
            // the network down, the popup is forced open by clearing its guard first.
            if (!IsConnectionAvailable)
            {
                if (IsNetworkAvailable)
                {
                    if (_reconnectTime <= 0 || Now - _reconnectTime > 20)
                    {
                        TryReconnect();
                    }
                }
                else
                {
                    if (_reconnectTime <= 0 || Now - _reconnectTime > 20)
                    {
                        _showReConnectRTMPop = false;
                        ShowRetryConnectRTMPopup();
                    }
                }
            }
        }
    }
    
    public void TryReconnect()
    {

        // With retryMaxCount 1, the first call reconnects through the chat manager. If still
        // disconnected 20 s later, the next call shows the popup and clears the count, so
        // confirming the popup starts over with one fresh attempt.
        if (_reconnectCount < retryMaxCount)
        {
            _reconnectCount++;
            _reconnectTime = Time.realtimeSinceStartup;
            GameEngine.Instance.ChatManager.ReConnect();
        }
        else
        {
            TutorialManager.Instance.Resume();
            ShowRetryConnectRTMPopup();
            ClearReconnectInfo();
        }
    }

    public void ClearReconnectInfo()
    {
        _reconnectCount = 0;
        _reconnectTime = -1f;
    }
    int retryMaxCount = 1;
    float _popupTime = -1f;
    float _popupLastTime = -1f;

    void ShowRetryConnectRTMPopup()
    {
        if (!_showReConnectRTMPop)
        {
            // The loss time is stamped when the popup opens, and OnTryReconnectConfirm measures
            // against it. Check stays stopped until the user confirms.
            loseConnectionTime = Now;
            _showReConnectRTMPop = true;
            this.StopCheck = true;
            string message = ScriptLocalization.Get("network_error_description", false);
            string title = ScriptLocalization.Get("network_error_title", false);
            string retryButton = ScriptLocalization.Get("network_error_try_again_button", false);
            string quitButton = ScriptLocalization.Get("network_error_send_feedback_button", false);
            TutorialManager.Instance.Pause();
            // Retry and the third callback both run OnTryReconnectConfirm; the other button marks
            // a restart.
            UIManager.inst.ShowNetErrorBox(title, message, retryButton, quitButton, NetErrorBlocker.ButtonState.OK_Alternative, OnTryReconnectConfirm, MarkRestartGame, OnTryReconnectConfirm);
        }
    }

    int Now
    {
        get
        {
            // Whole seconds of real time since startup, truncated and unaffected by time scale.
            return (int)Time.realtimeSinceStartup;
        }
    }

    void OnTryReconnectConfirm()
    {
        // Example: the popup opened at Now 50 and is confirmed at 200; 150 > 120, so a restart is
        // marked instead of a reconnect, and checks stay stopped.
        if (Now - loseConnectionTime > restartTime)
        {
            MarkRestartGame();
            return;
        }
        _showReConnectRTMPop = false;
        this.StopCheck = false;
        TryReconnect();
    }
}
