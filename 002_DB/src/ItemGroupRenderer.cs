/*
 * Renders one row of bag items with a shared detail panel. SetData fills the slot renderers and
 * indexes them by item id. A slot click deselects the other slots and calls Open, which fills the
 * name, description, hints and button states, records the selection and notifies OnOpenHandler.
 * Item-table updates for ids in this row are queued and applied in the next Update. The use and
 * compose buttons act on the recorded selection, which Close and Clear reset to -1.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using UI;

public class ItemGroupRenderer : MonoBehaviour
{
    public UISprite[] bgs;
    public ItemRenderer[] itemRenderers;
    public UIButton useBt;
    public UIButton composeBt;
    public UILabel itemName;
    public UILabel itemDesc;
    public System.Action<ItemGroupRenderer> OnOpenHandler;
    public System.Action OnRepositionComplete;
    public GameObject detailContent;
    public UILabel require;
    public UILabel normalTip;
    public UILabel useMethod;

    /// <summary>
    /// The open item's id, or -1 when nothing is selected; it is 0 before the first Open or Close.
    /// </summary>
    private int _selectedItemId;
    /// <summary>
    /// Maps item id to its slot; indexs keeps the same ids in slot order, so a slot's position can
    /// index bgs.
    /// </summary>
    private System.Collections.Generic.Dictionary<int, ItemRenderer> dict = new System.Collections.Generic.Dictionary<int, ItemRenderer>();
    private System.Collections.Generic.List<int> indexs = new List<int>();
    /// <summary>
    /// Ids changed since the last frame, consumed by Update.
    /// </summary>
    private System.Collections.Generic.List<int> refreshList = new List<int>();

    public bool Contains(int item_id)
    {
        return dict.ContainsKey(item_id);
    }
    /// <summary>
    /// items.Count must not exceed itemRenderers.Length, and ids must be unique because dict.Add
    /// throws on a repeated key. Example: 3 items in 4 slots fill slots 0 to 2 and hide slot 3.
    /// </summary>
    public void SetData(System.Collections.Generic.List<DB.ConsumableItemData> items)
    {
        List<IconData> list = new List<IconData>();
        int count = 0;
        dict.Clear();
        indexs.Clear();
        for (int i = 0; i < items.Count; i++)
        {
            var item = itemRenderers[i];
            count++;
            NGUITools.SetActive(item.gameObject, true);
            item.FeedData(GetIconData(items[i].internalId));
            item.OnSelectedItemDelegate = OnItemClickHandler;
            dict.Add(item.ItemID, item);
            indexs.Add(item.ItemID);
        }
        for (int i = count; i < itemRenderers.Length; i++)
        {
            var item = itemRenderers[i];
            NGUITools.SetActive(item.gameObject, false);
        }
    }
    /// <summary>
    /// Drops callbacks, hides the detail and unsubscribes, so a pooled row keeps no handlers from
    /// its previous use.
    /// </summary>
    public void Clear()
    {
        OnOpenHandler = null;
        OnRepositionComplete = null;
        Close();
        dict.Clear();
        indexs.Clear();
        RemoveEventHandler();
    }
    public void Dispose()
    {
        Clear();
    }
    /// <summary>
    /// The clicked slot has already toggled its own Selected, so Open sees the new state; clicking
    /// the open slot again closes the detail.
    /// </summary>
    private void OnItemClickHandler(int item_id)
    {
        var enu = dict.Keys.GetEnumerator();
        while (enu.MoveNext())
        {
            if (enu.Current != item_id)
            {
                dict[enu.Current].Selected = false;
            }
        }
        Open(item_id);
    }

    public int SelectedItemId
    {
        get { return _selectedItemId; }
    }
    /// <summary>
    /// Builds a fresh use handler from the static config on each press.
    /// </summary>
    public void OnUseItem()
    {
        if (_selectedItemId > 0)
        {
            ItemBaseUse itemBaseUse = ItemBaseUse.Create(_selectedItemId);
            itemBaseUse.UseItem();
        }
    }

    public void OnComposeItem()
    {
        if (_selectedItemId > 0)
        {
            ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(_selectedItemId);
            // The item config's Param1 is used as the compose entry's id.
            ItemComposeInfo compose = ConfigManager.inst.DB_ItemCompose.GetItemComposeInfo(info.Param1);
            UIManager.inst.OpenPopup("ItemComposePopup", new ItemComposePopup.Parameter() { itemcomposeid = compose.internalId });
        }
    }

    /// <summary>
    /// Removing before adding means repeated enabling never subscribes twice; OnDisable keeps the
    /// subscription, so updates are still queued while hidden.
    /// </summary>
    void OnEnable()
    {
        if (GameEngine.IsAvailable)
        {
            RemoveEventHandler();
            AddEventHandler();
        }
    }
    /// <summary>
    /// Coalesces item-data events into one pass per frame. Entries wait while the row has no items,
    /// and each is dropped once processed, whether or not its id is still in the row.
    /// </summary>
    void Update()
    {
        if (dict.Count > 0 && refreshList.Count > 0)
        {
            for (int i = 0; i < refreshList.Count; i++)
            {
                int itemid = refreshList[i];
                if (dict.ContainsKey(itemid))
                {
                    dict[itemid].FeedData(GetIconData(itemid));
                }
            }
            refreshList.Clear();
        }
    }
    void OnDisable()
    {

    }
    private void Open(int item_id)
    {
        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(item_id);
        itemName.text = info.LocName;
        itemDesc.text = info.LocDescription;
        // The use button ends up visible only when CanUseInItemBag, IsDragonItemUse and
        // CheckCanUse are all true; each later step can only hide it.
        NGUITools.SetActive(useBt.gameObject, ItemBag.CanUseInItemBag(item_id));
        if(ItemBag.CanUseInItemBag(item_id))
        {
            NGUITools.SetActive(useBt.gameObject, ItemBag.IsDragonItemUse(item_id));
            if(ItemBag.IsDragonItemUse(item_id))
            {
                NGUITools.SetActive(useBt.gameObject, ItemBag.Instance.CheckCanUse(item_id));
            }
        }
        // The id's position in indexs picks the matching background. All backgrounds are hidden
        // first, then this one is shown only while its slot is selected.
        int index = indexs.IndexOf(item_id);
        ItemRenderer selectedItem = dict[item_id];
        for (int i = 0; i < bgs.Length; i++)
        {
            NGUITools.SetActive(bgs[i].gameObject, false);
        }
        NGUITools.SetActive(bgs[index].gameObject, selectedItem.Selected);
        NGUITools.SetActive(normalTip.gameObject, false);
        NGUITools.SetActive(require.gameObject, false);
        NGUITools.SetActive(useMethod.gameObject, false);
        
        // At most one hint shows, checked in this order: the level requirement when CheckCanUse
        // fails, then the not-yet text when IsDragonItemUse fails. Last comes the config's
        // UseMethod key, shown when the item cannot be used in the bag and has one.
        if (!ItemBag.Instance.CheckCanUse(item_id))
        {
            System.Collections.Generic.Dictionary<string, string> contents = new System.Collections.Generic.Dictionary<string, string>();
            contents.Add("num", info.RequireLev.ToString());
            require.text = ScriptLocalization.GetWithPara("item_requirement_description", contents);
            NGUITools.SetActive(require.gameObject, true);
        }
        else if (!ItemBag.IsDragonItemUse(item_id))
        {
            NGUITools.SetActive(require.gameObject, true);
            require.text = ScriptLocalization.Get("item_cannot_use_yet_description", false);
        }
        else if (!ItemBag.CanUseInItemBag(item_id) && !string.IsNullOrEmpty(info.UseMethod))
        {
            NGUITools.SetActive(useMethod.gameObject, true);
            useMethod.text = ScriptLocalization.Get(info.UseMethod, false);
        }

        // A deselecting click arrives here with Selected false, which clears the selection and
        // hides the detail.
        if (selectedItem.Selected)
        {
            _selectedItemId = item_id;
        }
        else
        {
            _selectedItemId = -1;
        }
        NGUITools.SetActive(detailContent, selectedItem.Selected);

        bool can_build = info.CanBuild;
        NGUITools.SetActive(composeBt.gameObject, can_build);
        // Fired after every select or deselect, so the owner can close other rows and adjust
        // scrolling.
        if (OnOpenHandler != null)
        {
            OnOpenHandler(this);
        }
        NGUITools.SetDirty(gameObject);
    }

    public void Close()
    {
        NGUITools.SetActive(detailContent, false);
        var enu = dict.Values.GetEnumerator();
        while (enu.MoveNext())
        {
            enu.Current.Selected = false;
        }
        _selectedItemId = -1;
    }

    void AddEventHandler()
    {
        DB.DBManager.inst.DB_Item.onDataUpdated += OnItemDataChange;
    }
    void RemoveEventHandler()
    {
        DB.DBManager.inst.DB_Item.onDataUpdated -= OnItemDataChange;
    }
    /// <summary>
    /// Runs on each data event but only queues; rendering waits for Update.
    /// </summary>
    void OnItemDataChange(int item_id)
    {
        if (dict.ContainsKey(item_id))
        {
            refreshList.Add(item_id);
        }
    }
    /// <summary>
    /// contents[0] holds the stock count and contents[1] the localized level requirement; Data
    /// carries the item id that ItemRenderer.ItemID reads back.
    /// </summary>
    IconData GetIconData(int item_id)
    {
        int count = ItemBag.Instance.GetItemCount(item_id);
        ItemStaticInfo itemData = ConfigManager.inst.DB_Items.GetItem(item_id);
        IconData item = new IconData();
        item.image = itemData.ImagePath;
        item.Data = item_id;
        item.contents = new string[2];
        item.contents[0] = count.ToString();
        System.Collections.Generic.Dictionary<string, string> contents = new System.Collections.Generic.Dictionary<string, string>();
        contents.Add("num", itemData.RequireLev.ToString());
        item.contents[1] = ScriptLocalization.GetWithPara("item_requirement_name", contents);
        return item;
    }
}
