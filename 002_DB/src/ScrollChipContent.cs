/*
 * Lists the scroll chips in the bag, sorted by quality and then level, both descending, and keeps
 * one selected. The left panel shows the selected chip with owned count against combineReqValue,
 * and synthesize is enabled only when enough are owned. Init subscribes to item data changes and
 * removals, so any change rebuilds the list with the same selection until Dispose unsubscribes.
 * Synthesizing calls CombinScroll and, on success, rebuilds and opens the success popup with the
 * produced scroll; selling opens a sell popup for the chip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;

public class ScrollChipContent : MonoBehaviour
{
    public GameObject empty;

    public UIGrid grid;
    public EquipmentScrollChipComponent template;
    public UIScrollView scrollView;

    public EquipmentScrollChipComponent leftChip;
    public GameObject leftInfo;

    public Icon requireIcon;
    public UILabel descriptionLabel;
    public UIButton synthesizeBtn;

    List<EquipmentScrollChipComponent> contentList;
    List<ConfigEquipmentScrollChipInfo> currentList;
    EquipmentScrollChipComponent current;

    private int currentSelectInfoID;

    /// <summary>
    /// Passing -1, the default, keeps the previously remembered selection id.
    /// </summary>
    public void Init(int selectInfoID = -1)
    {
        ClearGrid();

        // Cleared so a row from the previous grid is never kept as the selection.
        current = null;
        if (selectInfoID != -1)
        {
            currentSelectInfoID = selectInfoID;
        }
        List<DB.ConsumableItemData> itemDatas = ItemBag.Instance.GetConsumableScrollChipItems();
        currentList = new List<ConfigEquipmentScrollChipInfo>();
        for (int i = 0; i < itemDatas.Count; i++)
        {
            ConfigEquipmentScrollChipInfo info = ConfigManager.inst.DB_EquipmentScrollChip.GetDataByItemID(itemDatas[i].internalId);
            currentList.Add(info);
        }

        Sort(currentList);

        empty.SetActive(currentList.Count == 0);

        // The left detail panel is shown only when at least one chip exists.
        leftInfo.SetActive(currentList.Count > 0);

        contentList = new List<EquipmentScrollChipComponent>();
        for (int i = 0; i < currentList.Count; ++i)
        {
            GameObject newObj = NGUITools.AddChild(grid.gameObject, template.gameObject);
            newObj.SetActive(true);

            EquipmentScrollChipComponent item = newObj.GetComponent<EquipmentScrollChipComponent>();
            item.OnSelectedHandler = OnSelectedHandler;
            contentList.Add(item);

            item.FeedData(new EquipmentScrollChipComponetData(currentList[i]));

            if (item.chipInfo.internalId == currentSelectInfoID)
            {
                current = item;
                current.Select = true;
            }
        }

        // Falls back to the first row; FeedCurrent then records its id.
        if (current == null && contentList.Count > 0)
        {

            current = contentList[0];
            current.Select = true;
        }
        if (current != null)
        {
            FeedCurrent();
        }

        scrollView.ResetPosition();
        grid.repositionNow = true;

        // Removing before adding keeps exactly one subscription even though Init runs again on
        // every item change.
        DB.DBManager.inst.DB_Item.onDataChanged -= OnItemDataChanged;
        DB.DBManager.inst.DB_Item.onDataChanged += OnItemDataChanged;
        DB.DBManager.inst.DB_Item.onDataRemoved -= OnItemDataChanged;
        DB.DBManager.inst.DB_Item.onDataRemoved += OnItemDataChanged;
    }

    public void Dispose()
    {
        DB.DBManager.inst.DB_Item.onDataChanged -= OnItemDataChanged;
        DB.DBManager.inst.DB_Item.onDataRemoved -= OnItemDataChanged;
    }

    /// <summary>
    /// The changed itemID is ignored; the whole list is rebuilt and the current selection kept.
    /// </summary>
    void OnItemDataChanged(int itemID)
    {
        Init(currentSelectInfoID);
    }


    void OnSelectedHandler(EquipmentScrollChipComponent selected)
    {
        if (current != null && current.chipInfo.internalId != selected.chipInfo.internalId)
        {
            currentSelectInfoID = selected.chipInfo.internalId;

            current.Select = false;
            current = selected;
            current.Select = true;

            FeedCurrent();
        }
    }

    void FeedCurrent()
    {
        leftChip.FeedData(new EquipmentScrollChipComponetData(current.chipInfo));

        int needCount = current.chipInfo.combineReqValue;
        int ownCount = ItemBag.Instance.GetItemCount(current.scrollChipComponentData.ItemInfo.internalId);
        // Example: need 5 and own 3 gives "[FF0000]3[-]/5" in red with the button disabled; own 7
        // gives "[FFFFFF]7[-]/5" with it enabled.
        string color = needCount > ownCount ? "[FF0000]" : "[FFFFFF]";
        string countStr = color + ownCount + "[-]/" + needCount;

        requireIcon.FeedData(new IconData(current.scrollChipComponentData.ItemInfo.ImagePath, countStr));

        synthesizeBtn.isEnabled = needCount <= ownCount;

        // Remembered here so later rebuilds, including those triggered by item changes, reselect
        // this chip.
        currentSelectInfoID = current.chipInfo.internalId;

        descriptionLabel.text = current.scrollChipComponentData.ItemInfo.LocDescription;
    }

    void ClearGrid()
    {
        UIUtils.CleanGrid(grid);
    }

    public void OnSynthesizeClick()
    {
        // Captured before the call because the Init in the callback rebuilds the rows and replaces
        // current.
        var selectedChipInfo = current.chipInfo;
        EquipmentManager.Instance.CombinScroll(current.chipInfo.internalId, 1, (arg1, arg2) =>
        {
            if (arg1)
            {
                Init();
                System.Collections.Hashtable result = arg2 as System.Collections.Hashtable;
                // The server result's "item_property_id" value is parsed to an int to look up the
                // scroll that was produced.
                ConfigEquipmentScrollInfo info = ConfigManager.inst.DB_EquipmentScroll.GetData(int.Parse(result["item_property_id"].ToString()));
                UIManager.inst.OpenPopup("Equipment/SynthesizeSuccessfullyPopup", new ScrollChipSynthesizeSuccessfullyPopup.Parameter()
                {
                    scrollInfo = info,
                    scrollChipInfo = selectedChipInfo,
                    OnViewScroll = (int obj) =>
                    {
                        // Viewing is forwarded to the enclosing EquipmentTreasuryDlg with the
                        // scroll id passed back by the popup.
                        GetComponentInParent<EquipmentTreasuryDlg>().ViewScroll(obj);
                    },
                });
            }
        });
    }

    public void OnSellClick()
    {
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(current.chipInfo.itemID);
        SellScrollChipPopup sellScroll = UIManager.inst.OpenPopup("SellScrollChipPopup", new SellItemBasePopup.Parameter()
        {
            itemInfo = item,
        }) as SellScrollChipPopup;
        // The chip config is passed after opening so the popup can price the sale and show the
        // quality background.
        sellScroll.UpdateScrollChipInfo(current.chipInfo);
    }

    void Sort(List<ConfigEquipmentScrollChipInfo> list)
    {
        list.Sort((ConfigEquipmentScrollChipInfo x, ConfigEquipmentScrollChipInfo y) =>
        {
            // Example: quality 3 sorts before quality 2; at equal quality, level 5 sorts before
            // level 4.
            if (x.quality == y.quality)
                return y.level.CompareTo(x.level);
            return y.quality.CompareTo(x.quality);
        });
    }
}
