/*
 * Dialog listing the alliance's gifts. OnCreate subscribes to gift table changes and requests the
 * gift list; both the reply and every later change rebuild the list. A rebuild destroys the
 * previous rows, draws the gift level bar, clones one prefab row per gift 230 units apart, and
 * shows Clear All when any gift's status is not 1. OnFinalize removes the subscription.
 */
using UI;
using System.Collections.Generic;
using UnityEngine;
using DB;
using System.Collections;

public class AllianceGiftsDlg : UI.Dialog
{
    public UISprite mGiftLevelBar;
    public UILabel mGiftLevelLabel;
    public GameObject mGiftItemPrefab;
    public GameObject mNoDataItem;
    public GameObject mClearAllBtn;
    public UIWidget mContainer;
    public GameObject mPleaseWaitDlg;

    /// <summary>
    /// Rows made by rebuilds, destroyed at the start of the next rebuild.
    /// </summary>
    private List<GameObject> _entries = new List<GameObject>();

    #region UI Controller.
    public override void OnCreate(UIControler.UIParameter orgParam = null)
    {
        DBManager.inst.DB_AllianceGift.onDataChanged += OnGiftsUpdated;
        MessageHub.inst.GetPortByAction("Gift:getAllianceGift").SendRequest((Hashtable)null, OnGetAllianceGift, true);
    }

    public override void OnFinalize(UIControler.UIParameter orgParam = null)
    {
        DBManager.inst.DB_AllianceGift.onDataChanged -= OnGiftsUpdated;
    }
    #endregion

    void OnGetAllianceGift(bool ret, object data)
    {
        RefreshGiftList();
    }

    void RefreshGiftList()
    {
        foreach (GameObject go in _entries)
        {
            Destroy(go);
        }
        AllianceData alliance = DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
        // The gift level is derived from the alliance's accumulated gift points.
        int levelNumber = ConfigManager.inst.DB_Gift_Level.GetLevelByPoints((int)(alliance.giftPoints));
        // The target is the next level's Total_Gift_Value; at the highest level there is none, and
        // the alliance's own points stand in, so the bar is full.
        var nextLevelData = ConfigManager.inst.DB_Gift_Level.GetDataByLevel(levelNumber + 1);
        int upgradeValue = nextLevelData != null ? nextLevelData.Total_Gift_Value : (int)(alliance.giftPoints);
        mGiftLevelLabel.text = string.Format("Gift Level {0} : {1} / {2}", levelNumber, Utils.FormatThousands(alliance.giftPoints.ToString()), upgradeValue);
        // For example, 1500 points toward 2000 gives a fill of 0.75.
        mGiftLevelBar.fillAmount = alliance.giftPoints / (float)upgradeValue;
        
        Dictionary<long, AllianceGiftData>.ValueCollection dictData = DBManager.inst.DB_AllianceGift.Values;
        mNoDataItem.SetActive(dictData.Count == 0);
        // The container height uses the same 230-unit step as the row spacing below.
        mContainer.height = 230 * dictData.Count;
        float posY = mGiftItemPrefab.transform.localPosition.y;
        bool showClearAllBtn = false;
        foreach (AllianceGiftData gift in dictData)
        {
            GameObject itemGO = Utils.DuplicateGOB(mGiftItemPrefab);
            itemGO.SetActive(true);
            // The first row takes the prefab's own y; with a prefab at y 0, rows sit at 0, -230,
            // -460.
            Utils.SetLPY(itemGO, posY);
            posY -= 230f;

            AllianceGiftItem item = itemGO.GetComponent<AllianceGiftItem>();
            UserAllianceGiftData userGift = DBManager.inst.DB_UserAllianceGift.Get(gift.giftId);
            // Any gift whose status is not 1 makes Clear All visible.
            if (userGift.status != 1)
            {
                showClearAllBtn = true;
            }
            item.SetDetails(gift, userGift);
            // Each row reports Clear and Open presses back to this dialog by gift id.
            item.onClearPressed += OnClearGift;
            item.onOpenPressed += OnOpenPressed;
            _entries.Add(itemGO);
        }
        if (showClearAllBtn)
        {
            mClearAllBtn.SetActive(true);
        }
        else
        {
            mClearAllBtn.SetActive(false);
        }
        // Each rebuild hides the wait overlay that OnClearGift shows.
        OnHideWait();
    }

    public void OnClearGift(int giftID)
    {
        OnShowWait();
    }

    public void OnClearAllBtnPressed()
    {
    }

    public void OnOpenPressed(int giftId)
    {
        // Opening a gift shows Clear All at once, before the next rebuild recomputes it.
        mClearAllBtn.SetActive(true);
    }

    void OnGiftsUpdated(AllianceGiftData gift)
    {
        RefreshGiftList();
    }

    public void OnCloseBtnPressed()
    {
        // Returns to the previous dialog rather than closing all UI.
        UIManager.inst.BackToPreDlg();
    }

    public void OnBackBtnPressed()
    {
        OnCloseBtnPressed();
    }
    public void OnShowWait() { mPleaseWaitDlg.SetActive(true); }
    public void OnHideWait() { mPleaseWaitDlg.SetActive(false); }
}
