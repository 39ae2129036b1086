/*
 * Lists the equipment scrolls in the bag, sorted by the main equipment they belong to, and hands
 * the list to an EquipmentForgeContent for display and selection. Init rebuilds on every item
 * change or removal until Dispose unsubscribes and disposes the content. ViewScroll re-feeds the
 * same list with a target id. The forge button checks ownership and uncollected equipment before
 * opening the forge dialog, and the sell button opens a sell popup for the selected scroll.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

public class ScrollContent : MonoBehaviour
{
    public EquipmentForgeContent content;
    public GameObject empty;

    List<ConfigEquipmentScrollInfo> currentList;

    public void Init()
    {
        List<DB.ConsumableItemData> itemDatas = ItemBag.Instance.GetConsumableScrollItems();
        currentList = new List<ConfigEquipmentScrollInfo>();
        for (int i = 0; i < itemDatas.Count; i++)
        {
            ConfigEquipmentScrollInfo info = ConfigManager.inst.DB_EquipmentScroll.GetDataByItemID(itemDatas[i].internalId);
            currentList.Add(info);
        }

        Sort(currentList);

        empty.SetActive(currentList.Count == 0);

        // The content panel is shown only when scrolls exist, and only then is it initialised.
        content.gameObject.SetActive(currentList.Count > 0);
        if (currentList.Count > 0)
        {
            // Init passes 0 as the last argument where ViewScroll passes a target scroll id.
            content.Init(currentList, false, 0);
        }

        // Removing before adding keeps a single subscription across repeated Init calls.
        DB.DBManager.inst.DB_Item.onDataChanged -= OnItemDataChanged;
        DB.DBManager.inst.DB_Item.onDataChanged += OnItemDataChanged;
        DB.DBManager.inst.DB_Item.onDataRemoved -= OnItemDataChanged;
        DB.DBManager.inst.DB_Item.onDataRemoved += OnItemDataChanged;
    }

    public void ViewScroll(int targetSelectInfoID)
    {
        // Reuses the list from the last Init without reloading the bag.
        content.Init(currentList, false, targetSelectInfoID);
    }

    void OnItemDataChanged(int itemID)
    {
        // Rebuilds with 0 as the last argument, so the remembered target id is not passed through.
        Init();    
    }

    public void Dispose()
    {
        DB.DBManager.inst.DB_Item.onDataChanged -= OnItemDataChanged;
        DB.DBManager.inst.DB_Item.onDataRemoved -= OnItemDataChanged;

        content.Dispose();
    }

    public void OnGogoForgeClick()
    {
        // Checked in order: an already owned equipment shows a toast, uncollected equipment closes
        // the current dialog, and only otherwise is the forge dialog opened with the selected
        // scroll preselected.
        if(DB.DBManager.inst.DB_Inventory.HasMyEquipment(content.current.scrollInfo.equipmenID))
        {
            string tip = I2.Loc.ScriptLocalization.Get("toast_forge_already_own_equipment");
            UIManager.inst.toast.Show(tip);
        }
        else if(EquipmentManager.Instance.HasUnCollectedEquipment())
        {
            UIManager.inst.CloseDlg();
        }
        else
        {
            UIManager.inst.OpenDlg("Equipment/EquipmentForgeDlg", new EquipmentForgeDlg.Parameter()
            {
                currentSelectInfoID = content.current.scrollInfo.internalId,
            });
        }   
    }

    public void OnSellClick()
    {
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(content.current.scrollInfo.itemID);
        SellScrollPopup sellScroll = UIManager.inst.OpenPopup("SellScrollPopup", new SellItemBasePopup.Parameter()
        {
            itemInfo = item,
        }) as SellScrollPopup;

        // Passing the scroll config after opening lets the popup price the sale and replace its
        // images.
        sellScroll.UpdateScrollInfo(content.current.scrollInfo);
    }

    void Sort(List<ConfigEquipmentScrollInfo> list)
    {
        // Equipment main data is looked up for both sides of every comparison. Order is type
        // ascending, then quality descending, then heroLevelMin descending, then tendency
        // ascending; for example, with equal type and quality, heroLevelMin 30 sorts before 20.
        list.Sort((ConfigEquipmentScrollInfo x, ConfigEquipmentScrollInfo y) =>
        {
            ConfigEquipmentMainInfo mainX = ConfigManager.inst.DB_EquipmentMain.GetData(x.equipmenID);
            ConfigEquipmentMainInfo mainY = ConfigManager.inst.DB_EquipmentMain.GetData(y.equipmenID);

            if (mainX.type == mainY.type)
            {
                if (mainX.quality == mainY.quality)
                {
                    if (mainX.heroLevelMin == mainY.heroLevelMin)
                        return mainX.tendency.CompareTo(mainY.tendency);
                    return mainY.heroLevelMin.CompareTo(mainX.heroLevelMin);
                }
                return mainY.quality.CompareTo(mainX.quality);
            }
            return mainX.type.CompareTo(mainY.type);
        });
    }
}
