/*
 * Builds and maintains the scrolling list of watched incoming marches and rallies. UpdateData
 * rebuilds the list from scratch: it clears the rows, adds the fallen-knight notice when that
 * activity is on, and asks the server for default info on the march and rally owners. It then
 * creates one row per entity that has a DB record, and toggles the no-march label and the
 * ignore-all area by WatchtowerUtilities.IsAlive. While the panel is enabled, add and remove
 * events from WatchtowerUtilities update the list one row at a time. Entity rows live in
 * m_RendererDict and extra rows in m_RenderList; ClearItems destroys both.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WatchtowerMarchListPanel : MonoBehaviour {

    /// <summary>
    /// Receives each row's detail requests through OnMarchDetail; it may be left null.
    /// </summary>
    public Action<Hashtable> onMarchDetail;

    public GameObject m_ListPanel;
    public UILabel m_NoMarchLabel;

    public GameObject m_Renderer;

    public GameObject m_FallenKnightNotice;

    public GameObject ignoreAllArea;



    /// <summary>
    /// Maps each entity to its row. AddItem uses Dictionary.Add, so adding an entity that is
    /// already present throws ArgumentException; AddItems checks ContainsKey before calling it.
    /// </summary>
    private Dictionary<WatchEntity, GameObject> m_RendererDict = new Dictionary<WatchEntity, GameObject>();

    /// <summary>
    /// Rows that are not tied to an entity, currently only the fallen-knight notice, kept so
    /// ClearItems can destroy them.
    /// </summary>
    private List<GameObject> m_RenderList = new List<GameObject>();


    /// <summary>
    /// The label and the ignore-all area are set right away, while the rows may only appear later,
    /// once the server replies in UpdateMarchListData.
    /// </summary>
    public void UpdateData() {
        UpdateMarchListData();

        if (!WatchtowerUtilities.IsAlive()) {
            m_NoMarchLabel.gameObject.SetActive(true);
            ignoreAllArea.SetActive(false);
        } else {
            m_NoMarchLabel.gameObject.SetActive(false);
            ignoreAllArea.SetActive(true);
        }
    }

    public void Dispose() {
        ClearItems();
    }

    /// <summary>
    /// Events are only received while the panel is enabled; anything that changes while it is
    /// disabled is picked up by the next UpdateData rebuild.
    /// </summary>
    void OnEnable() {
        WatchtowerUtilities.onAdded += OnMarchAdded;
        WatchtowerUtilities.onRemoved += OnMarchRemoved;
    }


    void OnDisable() {
        WatchtowerUtilities.onAdded -= OnMarchAdded;
        WatchtowerUtilities.onRemoved -= OnMarchRemoved;
    }

    void OnMarchAdded(WatchEntity entity) {
        AddItem(entity);
        Reposition();
        m_NoMarchLabel.gameObject.SetActive(false);
    }

    void OnMarchRemoved(WatchEntity entity) {
        RemoveItem(entity);
        Reposition();
        if (!WatchtowerUtilities.IsAlive()) {
            m_NoMarchLabel.gameObject.SetActive(true);
            ignoreAllArea.SetActive(false);
        }
    }

    /// <summary>
    /// Does not reposition the table; the callers do that after adding.
    /// </summary>
    void AddItem(WatchEntity entity) {

        GameObject item = GameObject.Instantiate(m_Renderer) as GameObject;
        item.SetActive(true);

        // The row is parented under the list panel with an identity local transform, so the table
        // controls where it sits.
        item.transform.parent = m_ListPanel.transform;
        item.transform.localPosition = Vector3.zero;
        item.transform.localRotation = Quaternion.identity;
        item.transform.localScale = Vector3.one;

        m_RendererDict.Add(entity, item);

        // Passing true includes inactive children, so every UIStretch in the row stretches
        // relative to the list panel rather than its own container.
        UIStretch[] list = item.GetComponentsInChildren<UIStretch>(true);

        for (int i = 0, max = list.Length; i < max; i++) {
            list[i].container = m_ListPanel;
        }

        WatchtowerMarchesItemRenderer renderer = item.GetComponent<WatchtowerMarchesItemRenderer>();

        renderer.SetData(entity, OnMarchDetail);
    }


    void AddWatchtowerFallenKnightNotice() {
        if (ActivityManager.Intance.knightData.isContainActivity) {
            GameObject item = NGUITools.AddChild(m_ListPanel, m_FallenKnightNotice);
            item.SetActive(true);
            item.GetComponent<WatchtowerFallenKnightNotice>().UpdateUI();
            m_RenderList.Add(item);
        }
    }

    /// <summary>
    /// Detaching first takes the row out of the table's children immediately, because Destroy only
    /// takes effect at the end of the frame and Reposition runs right after this call.
    /// </summary>
    void RemoveItem(WatchEntity entity) {
        GameObject item = null;
        m_RendererDict.TryGetValue(entity, out item);
        if(item != null) {
            item.transform.parent = null;
            UnityEngine.GameObject.Destroy(item);
        }
    }

    void OnMarchDetail(Hashtable detail) {
        if (onMarchDetail != null) {
            onMarchDetail(detail);
        }
    }

    /// <summary>
    /// Order matters: the list is cleared before anything is added, and the notice goes in before
    /// the entity rows. When owners exist, rows are added only after a successful reply, so a
    /// failed request leaves only the notice.
    /// </summary>
    void UpdateMarchListData() {
        ClearItems();
        AddWatchtowerFallenKnightNotice();
        Hashtable postData = new Hashtable();
        List<long> ownerList = GetMarchOwerIDList();
        if (ownerList.Count > 0) {
            postData[NetWorkConstDefine.uids] = ownerList;
            // The reply content is not read here; a successful result only triggers AddItems,
            // which reads its rows from the DB managers.
            MessageHub.inst.GetPortByAction("PVP:getIncomingMarchOwnerDefaultInfo").SendRequest(postData, (result1, content1) => {
                if (result1) {
                    AddItems();
                }
            }, true);
        } else {
            AddItems();
        }
    }

    void AddItems() {
        List<WatchEntity> list = WatchtowerUtilities.Entities;
        // The loop bound i <= max - 1 is the same as i < max. Entities that already have a row or
        // that lack a DB record are skipped, so the list can hold fewer rows than Entities.
        for (int i = 0, max = list.Count; i <= max - 1; i++) {
            WatchEntity entity = list[i];
            if (m_RendererDict.ContainsKey(entity)) {
                continue;
            }

            DB.MarchData marchData = null;

            DB.RallyData rallyData = null;

            if (entity.m_Type == WatchType.March) {
                marchData = DB.DBManager.inst.DB_March.Get(entity.m_Id);
            } else {
                rallyData = DB.DBManager.inst.DB_Rally.Get(entity.m_Id);
            }

            if (rallyData != null || marchData != null) {
                AddItem(entity);
            } else {
                continue;
            }
        }
        Reposition();
    }

    /// <summary>
    /// Collects distinct owner uids. A march owner is left out when DB_NPC finds that uid, while
    /// rally owners are added without that check. For example, marches owned by 5, 5 and 7, where 7
    /// is an NPC, give [5].
    /// </summary>
    List<long> GetMarchOwerIDList() {
        List<long> list = new List<long>();
        List<WatchEntity> tempList = WatchtowerUtilities.Entities;
        foreach (var item in tempList) {
            if (item.m_Type == WatchType.March) {
                DB.MarchData data = DB.DBManager.inst.DB_March.Get(item.m_Id);
                if (data != null) {
                    if (!list.Contains(data.ownerUid)) {
                        if(ConfigManager.inst.DB_NPC.GetDataByUid(data.ownerUid) == null) {
                            list.Add(data.ownerUid);
                        }
                    }
                } else {
                    continue;
                }
                
            } else {
                // As in the march branch, a rally id missing from the DB is skipped.
                DB.RallyData rallyData = DB.DBManager.inst.DB_Rally.Get(item.m_Id);
                if (rallyData != null && !list.Contains(rallyData.ownerUid)) {
                    list.Add(rallyData.ownerUid);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// The custom comparer Compare is assigned after the table's Reposition call has run.
    /// </summary>
    void Reposition() {
        UITable table = m_ListPanel.GetComponent<UITable>();
        if (table != null) {
            table.Reposition();
            table.sorting = UITable.Sorting.Custom;
            table.onCustomSort = delegate (Transform a, Transform b) {
                return Compare(a, b);
            };
        }

        UIScrollView scrollView = m_ListPanel.GetComponent<UIScrollView>();
        if (scrollView != null) {
            // The scroll view is reset through Utils.ExecuteInSecs 0.01 seconds later, not within
            // this call.
            Utils.ExecuteInSecs(0.01f, () => {
                scrollView.ResetPosition();
            });
        }
    }


    /// <summary>
    /// Rows without a renderer sort first. When both entity priorities are 1, the march data is
    /// compared by march priority and then by arrival time. When both are 0, the rally data is
    /// compared by wait end time. Mixed priorities sort by their difference. For example, equal
    /// march priorities with end times 500 and 450 return 50, so the earlier arrival is placed
    /// first.
    /// </summary>
    static int Compare(Transform a, Transform b) {
        WatchtowerMarchesItemRenderer left = a.GetComponent<WatchtowerMarchesItemRenderer>();
        WatchtowerMarchesItemRenderer right = b.GetComponent<WatchtowerMarchesItemRenderer>();
        if (left == null) {
            return -1;
        }
        if (right == null) {
            return 1;
        }
        int leftPriority = WatchtowerUtilities.GetEntityPriority(left.entity);
        int rightPriority = WatchtowerUtilities.GetEntityPriority(right.entity);

        if (leftPriority == 1 && rightPriority == 1) {
            DB.MarchData leftMarchData = left.marchData;
            DB.MarchData rightMarchData = right.marchData;

            int leftMarchPriority = WatchtowerUtilities.GetMarchPriority(leftMarchData);
            int rightMarchPriority = WatchtowerUtilities.GetMarchPriority(rightMarchData);

            if (leftMarchPriority == rightMarchPriority) {
                return leftMarchData.endTime - rightMarchData.endTime;
            } else {
                return leftMarchPriority - rightMarchPriority;
            }
        }
        if (leftPriority == 0 && rightPriority == 0) {
            DB.RallyData leftRallyData = left.rallyData;
            DB.RallyData rightRallyData = right.rallyData;

            int leftEndTime = leftRallyData.waitTimeDuration.endTime;
            int rightEndTime = rightRallyData.waitTimeDuration.endTime;
            return leftEndTime - rightEndTime;
        }
        return leftPriority - rightPriority;
    }

    /// <summary>
    /// Entity rows are detached before they are destroyed, for the same reason as in RemoveItem;
    /// notice rows are destroyed in place.
    /// </summary>
    void ClearItems() {
        foreach (var rendererPair in m_RendererDict) {
            GameObject item = rendererPair.Value;
            if (item != null) {
                item.transform.parent = null;
                GameObject.Destroy(item);
            }
        }
        m_RendererDict.Clear();

        foreach (var item in m_RenderList) {
            GameObject.Destroy(item);
        }
        m_RenderList.Clear();
    }

    /// <summary>
    /// Marks every current entity as ignored, then rebuilds the list. Each rebuilt row's
    /// UpdateIgnoreBtn then hides its own ignore button.
    /// </summary>
    public void OnIgnoreAllBtnClick() {
        List<WatchEntity> list = WatchtowerUtilities.Entities;
        for (int i = 0; i < list.Count; i++) {
            WatchtowerUtilities.IgnorMap[list[i]] = true;
        }
        UpdateData();
    }

}
