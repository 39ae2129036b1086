/*
 * Hosts the forge dialog: a tab bar picks which scrolls to list, and EquipmentForgeContent shows
 * them. Tab 0 lists the scrolls currently in the bag, mapped from their item IDs; the other tabs
 * list the configured scrolls for that equipment type. OnShow takes the tab and selection from the
 * parameter and calls Init, which sets the tab, builds the list and subscribes to item and user
 * data events. OnHide saves the selection and disposes, which removes those subscriptions.
 */
using DB;
using Snapshot;
using System.Collections.Generic;
using UnityEngine;
using UI;

public class EquipmentForgeDlg : UI.Dialog
{
    public EquipmentForgeTabBar tabBar;
    public EquipmentForgeContent content;

    /// <summary>
    /// Scroll configs for the current tab, rebuilt by each handler.
    /// </summary>
    private List<ConfigEquipmentScrollInfo> currentList;
    public GameObject empty;

    /// <summary>
    /// Selection to restore when the content is rebuilt; 0 means pick the first entry.
    /// </summary>
    private int currentSelectInfoID = 0;

    public new class Parameter : UI.Dialog.DialogParameter
    {
        public int currentSelectInfoID = 0;
        /// <summary>
        /// -1 means no tab was given, so Init falls back to tab 0.
        /// </summary>
        public int index = -1;
    }




    private int index = -1;
    public void Init()
    {

        if (index != -1)
        {
            tabBar.SelectedIndex = index;
        }
        else
        {
            tabBar.SelectedIndex = 0;
        }

        // The list is built here directly; the tab handler is attached afterwards in
        // AddEventHandler.
        HandleTabSelected(tabBar.SelectedIndex);
        AddEventHandler();
    }

    public void Dispose()
    {
        RemoveEventHandler();
        content.Dispose();
    }
    /// <summary>
    /// Chooses the list from tabBar.SelectedIndex and stores the passed index for the next Init.
    /// </summary>
    private void HandleTabSelected(int index)
    {
        if (tabBar.SelectedIndex == 0)
        {
            List<ConsumableItemData> items = ItemBag.Instance.GetConsumableScrollItems();

            currentList = new List<ConfigEquipmentScrollInfo>();

            for (int i = 0; i < items.Count; i++)
            {
                // Each scroll item in the bag maps to its scroll config by item ID.
                var data = ConfigManager.inst.DB_EquipmentScroll.GetDataByItemID(items[i].internalId);

                currentList.Add(data);
            }

            Sort(currentList);
            
        }
        else
        {
            currentList = ConfigManager.inst.DB_EquipmentScroll.GetScrollListByEquipmentType(tabBar.SelectedIndex);

            Sort(currentList);
        }

        empty.SetActive(currentList.Count == 0);
        // A stored selection of 0 also sets clear, so the content selects its first entry.
        content.Init(currentList,currentSelectInfoID == 0,currentSelectInfoID);
        this.index = index;
    }

    private void AddEventHandler()
    {
        tabBar.OnSelectedHandler = HandleTabSelected;

        // Remove-then-add keeps one subscription per event after repeated Init calls.
        DBManager.inst.DB_Item.onDataChanged -=OnConsumableCountChanged;
        DBManager.inst.DB_Item.onDataChanged += OnConsumableCountChanged;

        DBManager.inst.DB_Item.onDataRemoved -= OnConsumableCountChanged;
        DBManager.inst.DB_Item.onDataRemoved += OnConsumableCountChanged;

        DBManager.inst.DB_User.onDataChanged -= OnUserDataChanged;
        DBManager.inst.DB_User.onDataChanged += OnUserDataChanged;
    }

    private void RemoveEventHandler()
    {           
        tabBar.OnSelectedHandler = null;

        DBManager.inst.DB_Item.onDataChanged -=OnConsumableCountChanged;
        DBManager.inst.DB_User.onDataChanged -= OnUserDataChanged;
        DBManager.inst.DB_Item.onDataRemoved -= OnConsumableCountChanged;
    }
    /// <summary>
    /// Only the local player's changes rebuild the list; passing clear=false with target 0 lets the
    /// content keep its own currentSelectInfoID.
    /// </summary>
    private void OnUserDataChanged(long uid)
    {
        if (uid != PlayerData.inst.uid)
        {
            return;
        }

        if (tabBar.SelectedIndex == 0)
        {
            List<ConsumableItemData> items = ItemBag.Instance.GetConsumableScrollItems();

            currentList = new List<ConfigEquipmentScrollInfo>();

            for (int i = 0; i < items.Count; i++)
            {
                var data = ConfigManager.inst.DB_EquipmentScroll.GetDataByItemID(items[i].internalId);

                currentList.Add(data);
            }       
        }
        else
        {
            currentList = ConfigManager.inst.DB_EquipmentScroll.GetScrollListByEquipmentType(tabBar.SelectedIndex);
        }

        Sort(currentList);
        content.Init(currentList, false, 0);
    }

    /// <summary>
    /// Rebuilds the current tab's list when item data changes, keeping the content's selection
    /// because clear is false and the target is 0.
    /// </summary>
    private void OnConsumableCountChanged(int itemId)
    {
        if (tabBar.SelectedIndex == 0)
        {
            List<ConsumableItemData> items = ItemBag.Instance.GetConsumableScrollItems();

            currentList = new List<ConfigEquipmentScrollInfo>();

            for (int i = 0; i < items.Count; i++)
            {
                var data = ConfigManager.inst.DB_EquipmentScroll.GetDataByItemID(items[i].internalId);

                currentList.Add(data);
            }

            Sort(currentList);
        }
        else
        {
            currentList = ConfigManager.inst.DB_EquipmentScroll.GetScrollListByEquipmentType(tabBar.SelectedIndex);
        }

        content.Init(currentList, false, 0);
    }

    /// <summary>
    /// Orders by equipment type ascending, then quality descending, then minimum hero level
    /// descending, then tendency ascending. Example: two entries of the same type and quality with
    /// levels 20 and 10 put the level-20 one first.
    /// </summary>
    void Sort(List<ConfigEquipmentScrollInfo> list)
    {
        list.Sort((x, y) =>
        {
            var configX = ConfigManager.inst.DB_EquipmentMain.GetData(x.equipmenID);
            var configY = ConfigManager.inst.DB_EquipmentMain.GetData(y.equipmenID);

            //装备类型小的在前
            if (configX.type == configY.type)
            {
                //装备品质大的在前
                if (configX.quality == configY.quality)
                {
                    if (configX.heroLevelMin == configY.heroLevelMin)
                    {
                        return configX.tendency.CompareTo(configY.tendency);
                    }

                    return configY.heroLevelMin.CompareTo(configX.heroLevelMin);
                }

                return configY.quality.CompareTo(configX.quality);
            }

            return configX.type.CompareTo(configY.type);
        });

    }

    private enum SORT_TYPE
    {
        TYPE0,
        TYPE1,
    }

    public void OnGotoClick()
    {
        UI.UIManager.inst.OpenDlg("Equipment/EquipmentTreasuryDlg", null, true, true,true);
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        // The content's live selection is saved before disposal so the next show can restore it.
        if(content != null)
        {
            this.currentSelectInfoID = content.currentSelectInfoID;
        }

        this.Dispose();
        
        base.OnHide(orgParam);
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        if(orgParam != null)
        {
            // Tab and selection are overwritten only when a parameter is given; otherwise the
            // values saved in OnHide and HandleTabSelected are reused.
            this.currentSelectInfoID = (orgParam as Parameter).currentSelectInfoID;
            this.index = (orgParam as Parameter).index;
        }

        Init();
    }
}
