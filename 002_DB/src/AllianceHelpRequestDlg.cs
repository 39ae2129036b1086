/*
 * Lists alliance help requests in a dialog and rebuilds the whole list from the player's alliance
 * data each time it changes. OnOpen subscribes to the alliance manager's help, push-leave and
 * leave events, then requests member info; the reply to that request triggers the first
 * LoadHelpRequests. OnClose removes the subscriptions and destroys the rows. Each row is a copy of
 * a template object filled by AllianceHelpRequestItem. Help All asks the manager to help everyone,
 * then reloads if the dialog is still valid.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;

public class AllianceHelpRequestDlg : Dialog
{

    public GameObject m_HelpRequestItemPrefab;
    public GameObject m_NoDataItem;
    public GameObject m_HelpAllButton;
    public UIScrollView m_ScrollView;
    public UITable m_Table;

    // private
    private List<GameObject> m_ItemList = new List<GameObject>();

    public class Parameter : Dialog.DialogParameter
    {
        public bool showBack = false;
    }

    public void OnCancelPressed()
    {
        UIManager.inst.BackToPreDlg(null, null);
    }

    /// <summary>
    /// The push payload is not read; any leave push simply reloads the list.
    /// </summary>
    void OnPushLeave(object data)
    {
        OnHelpChanged();
    }

    void OnHelpChanged()
    {
        LoadHelpRequests();
    }

    void OnLeaveAlliance()
    {
        // Leaving the alliance returns to the previous dialog.
        OnCancelPressed();
    }

    private void ClearData()
    {
        foreach (GameObject obj in m_ItemList)
        {
            // Unity's Destroy takes effect only at the end of the frame, so the row is detached
            // first to keep the following Reposition from still laying it out.
            obj.transform.parent = null;
            GameObject.Destroy(obj);
        }
        m_ItemList.Clear();
    }

    void LoadHelpRequests()
    {
        ClearData();

        List<DB.AllianceHelpData> mineData = new List<DB.AllianceHelpData>();
        List<DB.AllianceHelpData> othersData = new List<DB.AllianceHelpData>();        
        DB.AllianceData allianceData = PlayerData.inst.allianceData;
        if (allianceData != null)
        {
            // Other players' requests are collected in mineData and the player's own requests in
            // othersData.
            foreach (var data in allianceData.helps.datas.Values)
            {
                int alreadHelpCount = data.GetLogCount();
                // maxHelp is helps given plus helps still available, so alreadHelpCount < maxHelp
                // holds just when helpAvailable > 0: with 2 given and 3 available, max is 5 and
                // the request is listed; with 0 available it is not.
                int maxHelp = data.helpAvailable + alreadHelpCount;
                if (data.identifier.uid != PlayerData.inst.uid)
                {
                    // check if the user has helped this
                    if (!data.FindMyLog(PlayerData.inst.uid) && alreadHelpCount < maxHelp)
                        mineData.Add(data);
                }
                else
                {
                    othersData.Add(data);
                }
            }
        }

        // The empty placeholder shows only when neither list has an entry, and Help All only when
        // some other player's request is still open to this player.
        m_NoDataItem.SetActive(mineData.Count + othersData.Count == 0);
        m_HelpAllButton.SetActive(mineData.Count > 0);

        // Appending puts the player's own requests first, followed by the ones the player can
        // help.
        othersData.AddRange(mineData);
        foreach (var data in othersData)
        {
            if (data == null)
                continue;
            GameObject helpReqItemPrefab = Utils.DuplicateGOB(m_HelpRequestItemPrefab);
            helpReqItemPrefab.SetActive(true);
            m_ItemList.Add(helpReqItemPrefab);

            var itemImpl = helpReqItemPrefab.GetComponent<AllianceHelpRequestItem>();
            itemImpl.SetDetails(data);
        }

        // Reposition lays out the new rows in the table before the scroll view is reset to its
        // start.
        m_Table.Reposition();
        m_ScrollView.ResetPosition();
    }

    public void OnHelpAllPressed()
    {
        // The callback does not look at ret; it plays the sound and shows the success toast for
        // any reply.
        AllianceManager.Instance.HelpAll((ret, data) =>
        {
            AudioManager.Instance.StopAndPlaySound("sfx_alliance_help_request");
            string text = ScriptLocalization.Get("toast_help_success", false);
            UIManager.inst.toast.Show(text, null, 4.0f, false);
            // The reply can arrive after the dialog has closed, so the reload runs only while its
            // state is still valid.
            if (!_state.isStatesInvalid)
            {
                LoadHelpRequests();
            }
        });
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        // These three subscriptions must stay matched with the removals in OnClose, or the manager
        // keeps calling into a closed dialog.
        AllianceManager.Instance.onHelpChanged += OnHelpChanged;
        AllianceManager.Instance.onPushLeave += OnPushLeave;
        AllianceManager.Instance.onLeave += OnLeaveAlliance;

        Hashtable postData = new Hashtable();
        postData["alliance_id"] = PlayerData.inst.allianceId;
        // The list is built only when the member-info reply comes back, whatever its success flag,
        // so the dialog opens empty until then.
        MessageHub.inst.GetPortByAction("Alliance:getAllianceMemberInfo").SendRequest(postData, (bool ret, object data) =>
        {
            LoadHelpRequests();
        }, true);
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        AllianceManager.Instance.onHelpChanged -= OnHelpChanged;
        AllianceManager.Instance.onPushLeave -= OnPushLeave;
        AllianceManager.Instance.onLeave -= OnLeaveAlliance;

        ClearData();
    }
}
