/*
 * Item bag view split into tabs. The selected buttonBar tab picks a category from
 * SHOPITEM_CATEGORIES. UpdateUI collects the bag's consumables in that category, or all of them
 * for tab 0 but never equipment, sorts them by Priority and lays them out in rows of four pooled
 * ItemGroupRenderer objects. Created or removed items rebuild the list, or mark it for rebuild
 * while inactive. When a row opens its detail the other rows close, and the scroll view shifts by
 * an amount stored in moveDistance so that a deselect can undo it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using I2.Loc;

public class ItemStoreDlg : MonoBehaviour
{
    /// <summary>
    /// Indexes match the buttonBar tabs; entry 0 is treated as all categories rather than compared.
    /// </summary>
    string[] SHOPITEM_CATEGORIES = new string[]{"all", "general", "resources",
		"speed up", "combat", "chest" };

    public UIButtonBar buttonBar;
    bool init;

    int SelectedIndex
    {
        get
        {
            return buttonBar.SelectedIndex;
        }
        set
        {
            buttonBar.SelectedIndex = value;
        }
    }
    void Start()
    {
        Init();
    }
    /// <summary>
    /// Guards against a second subscription, since Start, Refresh and UpdateUI can each be the
    /// first caller.
    /// </summary>
    private void Init()
    {
        if (!init)
        {
            init = true;
            buttonBar.OnSelectedHandler = OnSelectedHandler;
            AddEventHandler();
        }
    }
    private Stack<GameObject> pools = new Stack<GameObject>();
    private List<ItemGroupRenderer> list = new List<ItemGroupRenderer>();
    /// <summary>
    /// Catches up on a rebuild that was skipped while the object was inactive.
    /// </summary>
    void OnEnable()
    {
        if (needRefresh)
        {
            UpdateUI();
        }
    }

    public UIScrollView scrollView;
    public UITable table;
    public ItemGroupRenderer groupPrefab;
    void AddEventHandler()
    {
        DB.DBManager.inst.DB_Item.onDataRemoved += OnItemDataChangeHandler;
        DB.DBManager.inst.DB_Item.onDataCreated += OnItemDataChangeHandler;
        // A drag start zeroes moveDistance, so a later deselect makes no scroll-back.
        scrollView.onDragStarted += OnDragFinish;
    }
    private void OnDragFinish()
    {
        moveDistance = 0;
    }

    int completeCount = 0;
    /// <summary>
    /// Only created or removed items reach this; quantity updates are handled by the rows. A
    /// rebuild happens when the item's category has a tab or the all tab is shown.
    /// </summary>
    private void OnItemDataChangeHandler(int item_id)
    {
        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(item_id);
        int index = -1;
        for (int i = 0; i < SHOPITEM_CATEGORIES.Length; i++)
        {
            if (SHOPITEM_CATEGORIES[i] == info.Category)
            {
                index = i;
                break;
            }
        }
        if (index > -1 || buttonBar.SelectedIndex == 0)
        {
            if (gameObject.activeSelf)
            {
                UpdateUI();
            }
            else
            {
                needRefresh = true;
            }
        }
    }
    void RemoveEventHandler()
    {
        DB.DBManager.inst.DB_Item.onDataRemoved -= OnItemDataChangeHandler;
        DB.DBManager.inst.DB_Item.onDataCreated -= OnItemDataChangeHandler;
        scrollView.onDragStarted -= OnDragFinish;

    }
    public void Dispose()
    {
        RemoveEventHandler();
        for (int i = 0; i < list.Count; i++)
        {
            list[i].Dispose();
        }
        pools.Clear();
        list.Clear();
    }
    public GameObject dragGO;
    /// <summary>
    /// Defaults to the all tab when nothing is selected yet.
    /// </summary>
    public void Refresh()
    {
        Init();
        if (SelectedIndex == -1)
        {
            SelectedIndex = 0;
        }
    }
    private void OnSelectedHandler(int index)
    {

        UpdateUI();
    }

    /// <summary>
    /// Rows return to the pool under scrollView, which takes them out of the table before the next
    /// layout.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < list.Count; i++)
        {
            list[i].Clear();
            list[i].gameObject.SetActive(false);
            list[i].transform.parent = scrollView.transform;
            pools.Push(list[i].gameObject);
        }
        list.Clear();
    }
    private void UpdateUI()
    {
        Init();
        moveDistance = 0;
        Clear();
        List<DB.ConsumableItemData> temp = new List<DB.ConsumableItemData>();
        // SelectedIndex must be a valid tab, because -1 would throw here; Refresh avoids this by
        // selecting 0.
        var category = SHOPITEM_CATEGORIES[SelectedIndex];
        var enu = DB.DBManager.inst.DB_Item.Datas.Values.GetEnumerator();
        while (enu.MoveNext())
        {
            var info = ConfigManager.inst.DB_Items.GetItem(enu.Current.internalId);
            if (info.Category == category || SelectedIndex == 0)
            {
                if (info.Category == ItemBag.ItemType.equipment.ToString())
                {
                    continue;
                }
                temp.Add(enu.Current);
            }
        }
        temp.Sort(CompareShopItem);
        // Example: 10 items give rows of 4, 4 and 2; the final partial row is flushed after the
        // loop.
        int maxCountInGroup = 4;
        List<DB.ConsumableItemData> datas = new List<DB.ConsumableItemData>();
        completeCount = 0;
        for (int i = 0; i < temp.Count; i++)
        {
            if (datas.Count < maxCountInGroup)
            {
                datas.Add(temp[i]);

            }
            else
            {
                CreateItemGroup(datas);
                datas = new List<DB.ConsumableItemData>();
                datas.Add(temp[i]);

            }
        }
        if (datas.Count != 0)
        {
            CreateItemGroup(datas);
        }
        table.Reposition();
        Utils.ExecuteInSecs(0.001f, () =>
        {
            scrollView.ResetPosition();
        });
        needRefresh = false;
    }
    /// <summary>
    /// Reuses a pooled row, re-parented under the table, when one is available; otherwise it
    /// instantiates the prefab.
    /// </summary>
    private void CreateItemGroup(List<DB.ConsumableItemData> datas)
    {
        GameObject go = null;
        if (pools.Count > 0)
        {
            go = pools.Pop();
            go.transform.parent = table.transform;
        }
        if (go == null)
        {
            go = NGUITools.AddChild(table.gameObject, groupPrefab.gameObject);
        }
        var group = go.GetComponent<ItemGroupRenderer>();
        group.OnOpenHandler = OnOpenHandler;
        list.Add(group);
        group.SetData(datas);
        NGUITools.SetActive(go, true);
    }
    /// <summary>
    /// Closing every other row keeps at most one detail panel open before the table re-lays out.
    /// </summary>
    private void OnOpenHandler(ItemGroupRenderer item)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != item)
            {
                list[i].Close();
            }
        }
        table.repositionNow = true;
        table.Reposition();
        if(item.SelectedItemId > 0)
        {
            // Example: a clip height of 601 rounds to 601, drops to an even 600 and halves to 300,
            // and a soft-clip softness of 4 leaves 296. A row top of 200 relative to dragGO gives
            // top = -337, below -148, so move = 189. The view shifts by 189 minus moveDistance,
            // and moveDistance becomes that difference.
            Vector4 cr = scrollView.panel.finalClipRegion;
            Bounds relative_b = NGUIMath.CalculateRelativeWidgetBounds(dragGO.transform, item.transform);
            int intViewSize = Mathf.RoundToInt(cr.w);
            if ((intViewSize & 1) != 0)
            {
                intViewSize--;
            }
            float viewSize = intViewSize * 0.5f;
            viewSize = Mathf.Round(viewSize);
            if (scrollView.panel.clipping == UIDrawCall.Clipping.SoftClip)
            {
                viewSize -= scrollView.panel.clipSoftness.y;
            }
            float extents = viewSize * 2f;
            float top = relative_b.max.y - 537f;
            if (top < -viewSize * 0.5f)
            {
                float move = -viewSize * 0.5f - top;
                Vector3 tmp_relative = new Vector3();
                tmp_relative.y = move - moveDistance;
                scrollView.MoveRelative(tmp_relative);
                moveDistance = move - moveDistance;
            }
        }
        // On deselect the stored shift is reversed and reset to 0.
        if(item.SelectedItemId < 0)
        {
            Vector3 tmp_relative = new Vector3();
            tmp_relative.y = -moveDistance;
            scrollView.MoveRelative(tmp_relative);
            moveDistance = 0;
        }
    }
 
    float moveDistance = 0;
    private void OnReposistion()
    {
        table.onReposition -= OnReposistion;
        scrollView.ResetPosition();
        scrollView.RestrictWithinBounds(true);
    }

    bool needRefresh;
    /// <summary>
    /// Lower Priority values sort first.
    /// </summary>
    private int CompareShopItem(DB.ConsumableItemData a, DB.ConsumableItemData b)
    {
        ItemStaticInfo infoA = ConfigManager.inst.DB_Items.GetItem(a.internalId);
        ItemStaticInfo infoB = ConfigManager.inst.DB_Items.GetItem(b.internalId);
        return infoA.Priority.CompareTo(infoB.Priority);
    }
}
