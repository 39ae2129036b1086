/*
 * Lets the player browse alliances to join. It lists recommended or searched alliances in a scroll
 * view and loads further pages when the list is pulled past its bottom. It also offers creating an
 * alliance and opening the invitation list. Server callbacks don't add rows themselves: they store
 * the page in m_ServerData, and Update applies it only once the scroll view has settled within 5
 * units of its bounds. EndSendRequest then switches between the not-found state and the list.
 * ClearData bumps m_RequestId, so replies to a request made before a mode switch, a new search or
 * closing are discarded.
 */
using UnityEngine;
using UI;
using DB;
using System.Collections;
using System.Collections.Generic;

public class AllianceJoinDlg : Dialog
{
    public UIInput m_SearchInput;
    public UIViewport m_Viewport;
    public UIGrid m_Grid;
    public UIScrollView m_ScrollView;
    public GameObject m_AllianceItemPrefab;
    public GameObject m_NoAllianceFound;
    public UIButton m_CreateButton;
    public UIButton m_CreateGoldButton;
    public UILabel m_GoldTip;
    public GameObject m_Badge;
    public UILabel m_BadgeCount;
    public GameObject m_Loading;
    public UILabel m_price;

    /// <summary>
    /// Unknown matches no case in SendRequestToServer, so it is used to clear the list without
    /// sending a request.
    /// </summary>
    private enum SearchMode
    {
        Unknown,
        Recommend,
        Randomize,
        Search
    }
    private SearchMode m_SearchMode;
    /// <summary>
    /// Rows keyed by alliance id, so an alliance that appears on more than one page is shown once.
    /// </summary>
    private Dictionary<long, AllianceSearchItemRenderer> m_ItemDict = new Dictionary<long, AllianceSearchItemRenderer>();
    /// <summary>
    /// The first page is 1; it advances only when a reply contains rows.
    /// </summary>
    private int m_CurrentPage = 1;
    private int m_Offset;
    private int m_LanguageType = 1;
    /// <summary>
    /// Copied from the server's "paging" value; when false, RecommendAlliance sends nothing more.
    /// Search ignores it.
    /// </summary>
    private bool m_Paging = true;
    /// <summary>
    /// True for a fresh list (opening or searching), so new rows scroll the view back to the top.
    /// False when loading more pages, so the view does not jump.
    /// </summary>
    private bool m_ShouldResetPosition;
    /// <summary>
    /// A page received but not yet shown; Update applies it and then clears it.
    /// </summary>
    private ArrayList m_ServerData;
    private TweenPosition m_Tween;
    /// <summary>
    /// Bumped by ClearData; each callback compares it with the value captured at send time.
    /// </summary>
    private int m_RequestId;

    private void StopTween()
    {
        if(m_Tween)
        {
            m_Tween.enabled = false;
            m_Tween = null;
        }
    }

    private void StartTween()
    {
        StopTween();
        // Slides the grid up 380 units over 0.5 seconds to bring newly appended rows into view;
        // starting a drag cancels it.
        m_Tween = TweenPosition.Begin(m_Grid.gameObject, 0.5f, m_Grid.transform.localPosition + new Vector3(0, 380, 0));
    }

    private void SendRequestToServer(SearchMode searchMode, bool forceClear)
    {
        // Continuing in the same mode without forceClear keeps the existing rows and page
        // counters, so the next page is appended.
        if (m_SearchMode != searchMode || forceClear)
        {
            ClearData();
        }
        
        m_SearchMode = searchMode;
        switch (m_SearchMode)
        {
            case SearchMode.Recommend:
            case SearchMode.Randomize:
                RecommendAlliance();
                break;

            case SearchMode.Search:
                SearchAlliance();
                break;
        } 
    }

    private void RecommendAlliance()
    {
        if (!m_Paging)
        {
            return;
        }
        Hashtable postData = new Hashtable();
        postData["lang"] = Language.Instance.GetAllianceLanguage();
        postData["offset"] = m_Offset;
        postData["lang_type"] = m_LanguageType;
        postData["page"] = m_CurrentPage;

        // Captured so the callback can tell whether the list was reset after this request was
        // sent.
        int requestId = m_RequestId;
        MessageHub.inst.GetPortByAction("Alliance:recommendAllianceList").SendRequest(postData,
        delegate (bool ret, object orgData)
        {
            if (requestId != m_RequestId)
            {
                return;
            }
            Hashtable result = orgData as Hashtable;
            if (result != null)
            {
                ArrayList list = result["list"] as ArrayList;
                if (list != null && list.Count > 0)
                {
                    ++m_CurrentPage;
                    m_ServerData = list;
                }
                else if (m_ItemDict.Count == 0)
                {
                    EndSendRequest();
                }
                // Copies the server's paging, offset and language type into the fields the next
                // recommend request sends.
                DatabaseTools.UpdateData(result, "paging", ref m_Paging);
                DatabaseTools.UpdateData(result, "offset", ref m_Offset);
                DatabaseTools.UpdateData(result, "lang_type", ref m_LanguageType);
            }
        }, true
        );
    }

    private void SearchAlliance()
    {
        Hashtable postData = new Hashtable();
        // The search text is sent as typed, without trimming.
        postData["context"] = m_SearchInput.value;
        postData["page"] = m_CurrentPage;   

        int requestId = m_RequestId;
        MessageHub.inst.GetPortByAction("Alliance:searchAllianceByUser").SendRequest(postData,
        delegate (bool ret, object orgData)
        {
            if (requestId != m_RequestId)
            {
                return;
            }
            ArrayList list = orgData as ArrayList;
            if (list != null && list.Count > 0)
            {
                ++m_CurrentPage;
                m_ServerData = list;
            }
            else if (m_ItemDict.Count == 0)
            {
                EndSendRequest();
            }
        }, true
        );
    }

    private void EndSendRequest()
    {
        // hasData is true when there are no rows. In that case the not-found panel is shown and
        // the viewport hidden.
        bool hasData = m_ItemDict.Count == 0;
        m_NoAllianceFound.SetActive(hasData);
        m_Viewport.gameObject.SetActive(!hasData);

        // Dragging is enabled only with at least 5 rows; for example, with 4 rows every drag
        // camera is off.
        bool enable = m_ItemDict.Count >= 5;
        UIDragCamera[] dragCameras = m_Grid.GetComponentsInChildren<UIDragCamera>();
        foreach (UIDragCamera dragCamera in dragCameras)
        {
            dragCamera.enabled = enable;
        }
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        m_Loading.SetActive(false);
        m_Viewport.sourceCamera = UIManager.inst.ui2DCamera;
        m_Viewport.gameObject.SetActive(false);
        m_SearchInput.defaultText = I2.Loc.ScriptLocalization.Get("alliance_search_placeholder", false);
        m_SearchInput.value = string.Empty;
        m_ShouldResetPosition = true;

        // Each opening starts a fresh recommended list from page 1.
        SendRequestToServer(SearchMode.Recommend, true);
        StatsData data = DBManager.inst.DB_Stats.Get("alliance_join");
        // The intro popup opens automatically only when the stats have no "alliance_join" entry,
        // and at most once while the static flag stays set.
        if (data == null && !AllianceJoinPopup.Displayed)
        {
            AllianceJoinPopup.Displayed = true;
            UIManager.inst.OpenPopup("Alliance/AllianceJoinPopup", null);
        }

        m_ScrollView.onDragStarted += OnStartDragging;
        m_ScrollView.onDragFinished += OnStopDragging;
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        // Clearing bumps the request id, so replies still in flight are ignored after closing;
        // Unknown sends no new request.
        SendRequestToServer(SearchMode.Unknown, true);
        m_ScrollView.onDragStarted -= OnStartDragging;
        m_ScrollView.onDragFinished -= OnStopDragging;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // Rows are refreshed on each show so their applied marks follow any changes made while the
        // dialog was hidden.
        foreach (AllianceSearchItemRenderer renderer in m_ItemDict.Values)
        {
            renderer.UpdateUI();
        }
        Reposition();
        UpdateCreateButton();
        DBManager.inst.DB_City.onDataChanged += OnCityDataChanged;
        DBManager.inst.DB_AllianceInviteApply.onDataChanged += OnInviteApplyChanged;
        AllianceManager.Instance.onPushAcceptApply += OnAcceptApply;
        UpdateBadgeCount(PlayerData.inst.uid);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        DBManager.inst.DB_City.onDataChanged -= OnCityDataChanged;
        DBManager.inst.DB_AllianceInviteApply.onDataChanged -= OnInviteApplyChanged;
        AllianceManager.Instance.onPushAcceptApply -= OnAcceptApply;
    }

    private void OnAcceptApply(object data)
    {
        // Being accepted into an alliance closes this dialog.
        UIManager.inst.CloseDlg(null);
    }

    public void OnSearchBtnPressed()
    {
        m_ShouldResetPosition = true;
        string context = m_SearchInput.value;
        // Empty input requests randomized recommendations through the same recommend endpoint;
        // otherwise the text is searched.
        if (context.Length == 0)
        {
            SendRequestToServer(SearchMode.Randomize, true);
        }
        else
        {
            SendRequestToServer(SearchMode.Search, true);
        }
    }

    private void OnInviteApplyChanged(long uid, long allianceId)
    {
        if (PlayerData.inst.uid == uid)
        {
            UpdateBadgeCount(uid);
        }
    }

    private void OnCityDataChanged(long cityId)
    {
        if (cityId == PlayerData.inst.cityId)
        {
            UpdateCreateButton();
        }
    }

    private void UpdateBadgeCount(long uid)
    {
        List<AllianceInvitedApplyData> invites = DBManager.inst.DB_AllianceInviteApply.GetDataByUid(uid);
        m_Badge.SetActive(invites.Count > 0);
        m_BadgeCount.text = invites.Count.ToString();
    }

    private void UpdateCreateButton()
    {
        var city = PlayerData.inst.playerCityData;
        // Below city level 6, the gold-priced create button and its tip replace the normal button;
        // the label shows a price of 200.
        bool cityLevelEnough = city.level >= 6;
        m_CreateButton.gameObject.SetActive(cityLevelEnough);
        m_CreateGoldButton.gameObject.SetActive(!cityLevelEnough);
        m_GoldTip.gameObject.SetActive(!cityLevelEnough);
        Utils.SetPriceToLabel(m_price, 200);
    }

    private void ClearData()
    {
        m_CurrentPage = 1;
        m_Paging = true;
        m_Offset = 0;
        m_LanguageType = 1;
        ++m_RequestId;
        m_ServerData = null;
        foreach (AllianceSearchItemRenderer renderer in m_ItemDict.Values)
        {
            // Unparented before the deferred Destroy so the grid stops laying the row out at once.
            renderer.transform.parent = null;
            Destroy(renderer.gameObject);
        }
        m_ItemDict.Clear();
    }

    private void AddItem(AllianceSearchItemData itemData)
    {
        // Alliances already listed are skipped.
        if (!m_ItemDict.ContainsKey(itemData.allianceID))
        {
            GameObject go = Utils.DuplicateGOB(m_AllianceItemPrefab);
            go.SetActive(true);
            AllianceSearchItemRenderer renderer = go.GetComponent<AllianceSearchItemRenderer>();
            renderer.SetData(itemData);
            m_ItemDict.Add(itemData.allianceID, renderer);
        }
    }

    private void Reposition()
    {
        m_Grid.Reposition();
        // After layout the grid is put back at the origin, which also discards any offset left by
        // a tween.
        m_Grid.transform.localPosition = Vector3.zero;
    }

    private void ResetPosition()
    {
        if (m_ShouldResetPosition)
        {
            m_ScrollView.ResetPosition();
        }
    }

    private void UpdateItemList(ArrayList data)
    {
        if (data != null)
        {
            for (int i = 0; i < data.Count; ++i)
            {
                AllianceSearchItemData itemData = new AllianceSearchItemData();
                itemData.Decode(data[i]);
                AddItem(itemData);
            }
            Reposition();
            ResetPosition();

            // m_CurrentPage is already advanced when this runs. After the first page it is 2, so
            // there is no tween; after the second page it is 3, so the grid slides up.
            if (m_CurrentPage > 2)
            {
                StartTween();
            }
        }
    }

    private void OnStopDragging()
    {
        Bounds bounds = m_ScrollView.bounds;
        Vector3 vector = m_ScrollView.panel.CalculateConstrainOffset(bounds.min, bounds.max);
        // A constraint offset of -200 or less means the list was pulled at least 200 units past
        // its bottom, which requests the next page in the current mode.
        if (vector.y <= -200)
        {
            // Later pages are appended without scrolling the view back to the top.
            m_ShouldResetPosition = false;
            switch (m_SearchMode)
            {
                case SearchMode.Recommend:
                case SearchMode.Randomize:
                case SearchMode.Search:
                    SendRequestToServer(m_SearchMode, false);
                    break;
            }
        }
    }

    private void OnStartDragging()
    {
        StopTween();
    }

    private void Update()
    {
        Bounds bounds = m_ScrollView.bounds;
        Vector3 vector = m_ScrollView.panel.CalculateConstrainOffset(bounds.min, bounds.max);
        // Axes the view cannot move along are zeroed, so only real overscroll is measured.
        if (!m_ScrollView.canMoveHorizontally)
        {
            vector.x = 0;
        }
        if (!m_ScrollView.canMoveVertically)
        {
            vector.y = 0;
        }

        // The loading indicator shows while more pages may exist and the list is pulled past the
        // threshold.
        m_Loading.SetActive(m_Paging && vector.y <= -200);

        // A pending page is applied only once the view has sprung back to within 5 units, so rows
        // don't shift while the user is still dragging.
        if (Mathf.Abs(vector.y) < 5 && m_ServerData != null)
        {
            UpdateItemList(m_ServerData);
            EndSendRequest();
            m_ServerData = null;
        }
    }

    public void OnCreateAlliance()
    {
        // The gold button is visible only below city level 6, and creating then needs at least 200
        // gold.
        if(m_CreateGoldButton.gameObject.activeSelf)
        {
            if (PlayerData.inst.userData.currency.gold >= 200)
            {
                UIManager.inst.OpenPopup("Alliance/AllianceCreatePopup", null);
            }
            else
            {
                Utils.ShowNotEnoughGoldTip();
            }
        }
        else
        {
            UIManager.inst.OpenPopup("Alliance/AllianceCreatePopup", null);
        }
    }

    public void OnInviteApply()
    {
        UIManager.inst.OpenDlg("Alliance/AllianceMoreInvitesApplicantsDlg",
                                             null,
                                             true,
                                             true,
                                             true);
    }
}
