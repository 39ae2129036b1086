/*
 * Builds a grid of the equipment material items held in the bag, sorted by ascending Priority, and
 * keeps one item selected. Init clears the grid, clones a template row for each item, wires each
 * row's selection callback, and reselects the row whose id matches currentSelectInfoID, falling
 * back to the first row. The material icon mirrors the selected item, and OnSelectedHandler moves
 * the selection and refreshes that icon.
 */
using UnityEngine;
using System.Collections.Generic;
using DB;
using I2.Loc;

public class MaterialContent : MonoBehaviour
{

    public GameObject empty;

    public UIGrid grid;
    public EquipmentMaterialComponent template;
    public UIScrollView scrollView;

    public Icon material;

    List<EquipmentMaterialComponent> contentList;
    List<ItemStaticInfo> currentList;
    EquipmentMaterialComponent current;

    /// <summary>
    /// Survives across Init calls so a rebuild reselects the same item; it starts at 0.
    /// </summary>
    private int currentSelectInfoID;

    public void Init()
    {
        ClearGrid();

        List<ConsumableItemData> itemDatas = ItemBag.Instance.GetConsumableEquipmentMaterialItems();
        currentList = new List<ItemStaticInfo>();
        for (int i = 0; i < itemDatas.Count; ++i)
        {
            ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(itemDatas[i].internalId);
            currentList.Add(info);
        }
        currentList.Sort((ItemStaticInfo x, ItemStaticInfo y) =>
        {
            // Lower Priority values sort first.
            return x.Priority.CompareTo(y.Priority);
        });

        empty.SetActive(currentList.Count == 0);

        contentList = new List<EquipmentMaterialComponent>();
        for (int i = 0; i < currentList.Count; ++i)
        {
            // The clone takes the template's active state, so it is activated explicitly.
            GameObject newObj = NGUITools.AddChild(grid.gameObject, template.gameObject);
            newObj.SetActive(true);

            EquipmentMaterialComponent item = newObj.GetComponent<EquipmentMaterialComponent>();
            item.OnSelectedHandler = OnSelectedHandler;
            contentList.Add(item);

            item.FeedData(new EquipmentMaterialComponentData(currentList[i]));

            if (item.itemInfo.internalId == currentSelectInfoID)
            {
                current = item;
                current.Select = true;
            }
        }

        // When no row matched the remembered id, the first row is selected and its id recorded for
        // the next Init.
        if (current == null && contentList.Count > 0)
        {
            current = contentList[0];
            current.Select = true;

            currentSelectInfoID = current.itemInfo.internalId;
        }

        // The detail icon is hidden when nothing is selected, which happens only when the list is
        // empty.
        material.gameObject.SetActive(current != null);
        if (current != null)
        {
            material.FeedData(new IconData(current.itemInfo.ImagePath, current.itemInfo.LocName, current.itemInfo.LocDescription));
        }

        scrollView.ResetPosition();
        // The grid lays its children out again after rows were added.
        grid.repositionNow = true;
    }

    public void Dispose()
    {
    }

    void OnSelectedHandler(EquipmentMaterialComponent selected)
    {
        // A click on the already selected item changes nothing, and nothing happens while no item
        // is selected.
        if (current != null && current.itemInfo.internalId != selected.itemInfo.internalId)
        {
            currentSelectInfoID = selected.itemInfo.internalId;

            current.Select = false;
            current = selected;
            current.Select = true;

            material.FeedData(new IconData(current.itemInfo.ImagePath, current.itemInfo.LocName, current.itemInfo.LocDescription));
        }
    }

    void ClearGrid()
    {
        UIUtils.CleanGrid(grid);
    }
}
