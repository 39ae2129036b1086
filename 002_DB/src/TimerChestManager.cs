/*
 * Tracks when the timer chest can next be opened. refreshTime comes from local chest data at Init
 * and after each claim, or from user data when OnDataChanged receives the current player's ID;
 * OnRefreshTimeChange listeners get the new value. ClaimChest sends the open request only after
 * server time has passed refreshTime. The reply opens one confirmation popup per rewarded item.
 */
using UnityEngine;
using System;
using System.Collections;
using DB;
using UI;

public class TimerChestManager : MonoBehaviour
{
    public TimerChestAnimControler ct_anim;

    public class Data
    {
        public int refreshCount;
        public int updateTime;
    }

    //更新事件
    public event Action<int> OnRefreshTimeChange;
    int _refreshTime;
    public int refreshTime
    {
        get
        {
            return _refreshTime;
        }
        private set
        {
            if (_refreshTime != value)
            {
                _refreshTime = value;
            }
        }
    }

    public int leftTime
    {
        get
        {
            // Time left, never negative: with refreshTime 1000 and a server time of 940 this gives
            // 60; at 1000 or later it gives 0.
            return (refreshTime > NetServerTime.inst.ServerTimestamp) ? (refreshTime - NetServerTime.inst.ServerTimestamp) : 0;
        }
    }

    Data data;
    public void Init()
    {
        if (ct_anim == null)
        {
            ct_anim = new TimerChestAnimControler();
        }

        refreshTime = DBManager.inst.DB_Local_TimerChest.chestUpdateTime;
    }

    public bool isPrepare
    {
        get
        {
            // Strict comparison: when server time equals refreshTime, leftTime is already 0 but
            // the chest is not yet ready.
            return refreshTime < NetServerTime.inst.ServerTimestamp;
        }
    }

    public void ClaimChest()
    {
        if (isPrepare)
        {
            MessageHub.inst.GetPortByAction("Gift:openTimerChest").SendRequest(Utils.Hash(
                "uid",PlayerData.inst.uid
                ), OnClaimCallback, true);
        }
    }

    void OnClaimCallback(bool result, object orgHt)
    {
        if (result)
        {
            Hashtable hData = orgHt as Hashtable;
            if (hData == null) return;
            foreach (var key in hData.Keys)
            {
                int itemId = 0;
                int itemCount = 0;
                // Each reply key is read as an item ID and its value as a count. Entries where
                // either fails to parse are skipped, and each valid entry opens its own popup.
                if (int.TryParse(key.ToString(), out itemId) && int.TryParse(hData[key].ToString(), out itemCount))
                {
                    TimerChestConfirmPopup.Parameter param = new TimerChestConfirmPopup.Parameter();
                    param.itemId = itemId;
                    param.itemCount = itemCount;
                    UIManager.inst.OpenPopup("TimerChestConfirmPopup", param);
                }
            }
        }

        // Runs whether or not the request succeeded: it re-reads the chest time from local data
        // and notifies listeners.
        refreshTime = DBManager.inst.DB_Local_TimerChest.chestUpdateTime;
        if (OnRefreshTimeChange != null)
            OnRefreshTimeChange(refreshTime);
    }

    public void OnDataChanged(long uid)
    {
        if (uid == PlayerData.inst.uid)
        {
            refreshTime = PlayerData.inst.userData.timeChestUpdateTime;
            if (OnRefreshTimeChange != null)
                OnRefreshTimeChange(refreshTime);
        }
    }
}
