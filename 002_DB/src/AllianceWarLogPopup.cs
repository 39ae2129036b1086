/*
 * Shows the alliance war log and loads more entries when the list is dragged past its end. OnShow
 * hooks the scroll view events and requests the first page. Each load calls back into
 * RefreshPopup, which grows the slot list by cloning orgSlot and fills one slot for each entry in
 * allianceWarManager.logs. OnDragFinished only sets shouldLoadMore, and OnStoppedMoving performs
 * the load once scrolling stops, so a load never starts in the middle of a drag.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

public class AllianceWarLogPopup : Popup
{
    [System.Serializable]
    public class Panel
    {
        public const int MAX_SLOT_COUNT = 10;

        public Transform waitIcon;
        public UIButton BT_Close;
        
        public UIPanel panel;
        public UIScrollView scrollView;
        public GameObject wrapContent;
        public GameObject orgSlot;
        public List<AllianceWarLogSlot> slots = new List<AllianceWarLogSlot>();
    }

    [SerializeField] Panel panel;

    //////////////////////////////////////////////
    /// Refresh
    //////////////////////////////////////////////
    private bool shouldLoadMore = false;

    //////////////////////////////////////////////
    /// Override Functions
    //////////////////////////////////////////////
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // These handlers are removed again in OnHide, so each showing holds exactly one
        // subscription of each.
        panel.scrollView.onStoppedMoving += OnStoppedMoving;
        panel.scrollView.onDragFinished += OnDragFinished;

        PlayerData.inst.allianceWarManager.LoadLogs(0, FirstRefresh);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        panel.scrollView.onStoppedMoving -= OnStoppedMoving;
        panel.scrollView.onDragFinished -= OnDragFinished;
    }

    //////////////////////////////////////////////
    /// Public Functions
    //////////////////////////////////////////////
    public void FirstRefresh()
    {
        RefreshPopup();
        // Resets the panel clip and position so that the first page starts at the top of the list.
        panel.panel.clipOffset = new Vector2(0, 0);
        panel.panel.transform.localPosition = new Vector3(0, -70, 0);
    }

    public void RefreshPopup()
    {
        // Load callbacks can arrive after the popup has started closing, so nothing is drawn
        // unless the popup is at least SHOWING.
        if (_state.currentState < (int)PopupState.SHOWING)
        {
            return;
        }

        panel.waitIcon.gameObject.SetActive(false);

        // Slots are only ever added, never removed. New ones stack downward by the template
        // height: with 100-unit slots, the slot at index 3 sits at y = -300.
        if (PlayerData.inst.allianceWarManager.logs.Count > panel.slots.Count)
        {
            UIWidget orgWidget = panel.orgSlot.GetComponent<UIWidget>();
            for (int i = panel.slots.Count; i < PlayerData.inst.allianceWarManager.logs.Count; ++i)
            {
                GameObject slot = NGUITools.AddChild(panel.wrapContent, panel.orgSlot);
                slot.SetActive(true);
                slot.transform.localPosition = new Vector3(0, -orgWidget.height * i, 0);
                panel.slots.Add(slot.GetComponent<AllianceWarLogSlot>());
            }
        }

        for (int i = 0; i < PlayerData.inst.allianceWarManager.logs.Count; ++i)
        {
            panel.slots[i].gameObject.SetActive(true);
            panel.slots[i].Setup(PlayerData.inst.allianceWarManager.logs[i]);
        }
        // Slots beyond the current log count stay alive but hidden, ready for reuse.
        for (int i = PlayerData.inst.allianceWarManager.logs.Count; i < panel.slots.Count; ++i)
        {
            panel.slots[i].gameObject.SetActive(false);
        }
    }

    public void DragRefresh()
    {
        // Requests the next page, starting at the number of logs already held.
        PlayerData.inst.allianceWarManager.LoadLogs(PlayerData.inst.allianceWarManager.logs.Count, RefreshPopup);
        panel.waitIcon.gameObject.SetActive(true);
    }

    //////////////////////////////////////////////
    /// Callback Functions
    //////////////////////////////////////////////
    public void OnInitSlot(GameObject go, int wrapIndex, int realIndex)
    {
        // realIndex is used by its absolute value, so -3 shows log 3; indices past the loaded logs
        // leave the slot unchanged.
        if (Mathf.Abs(realIndex) >= PlayerData.inst.allianceWarManager.logs.Count)
        {
            return;
        }
        AllianceWarLogSlot slot = go.GetComponent<AllianceWarLogSlot>();
        slot.Setup(PlayerData.inst.allianceWarManager.logs[Mathf.Abs(realIndex)]);
    }

    public void OnUpdateLog()
    {
        // Reloads starting from lastLogIndex rather than from the current log count.
        PlayerData.inst.allianceWarManager.LoadLogs(PlayerData.inst.allianceWarManager.lastLogIndex, RefreshPopup);
        panel.waitIcon.gameObject.SetActive(true);
    }

    void OnStoppedMoving()
    {
        if (shouldLoadMore)
        {
            // Clearing the flag first means one overscrolled drag triggers one page load.
            shouldLoadMore = false;
            DragRefresh();
        }
    }

    public void OnDragFinished()
    {
        Bounds b = panel.scrollView.bounds;
        Vector3 constraint = panel.scrollView.panel.CalculateConstrainOffset(b.min, b.max);

        if (!panel.scrollView.canMoveHorizontally) constraint.x = 0f;
        if (!panel.scrollView.canMoveVertically) constraint.y = 0f;

        // A vertical restoring offset beyond -200 means the list was pulled well past its end;
        // this only marks the load for OnStoppedMoving.
        if (constraint.y < -200f)
        {
            shouldLoadMore = true;
        }
    }

    public void OnCloseButtonClick()
    {
        UIManager.inst.ClosePopup(ID);
    }

    //////////////////////////////////////////////
    /// Reset
    //////////////////////////////////////////////
    public void Reset()
    {
        // Unity calls Reset in the editor when the component is added or reset. It binds the panel
        // fields by child paths, so renaming those children breaks the lookups.
        GameObject go;
        go = transform.Find("Background/Btn_WaitIcon").gameObject;
        panel.waitIcon = go.transform;
        go = transform.Find("Background/Btn_Close").gameObject;
        panel.BT_Close = go.GetComponent<UIButton>();

        go = transform.Find("Panel").gameObject;
        panel.panel = go.GetComponent<UIPanel>();
        panel.scrollView = go.GetComponent<UIScrollView>(); 

        go = transform.Find("Panel/UIWrap Content").gameObject;
        panel.wrapContent = go;
        go = transform.Find("Panel/SlotOrg").gameObject;
        panel.orgSlot = go;
    }
}
