/*
 * Lists forging scrolls as a grid of EquipmentScrollComponent items and keeps one selected, whose
 * ID drives EquipmentForgeInfo. Init rebuilds the whole grid, restores the previous selection by
 * ID or falls back to the first entry, and centers on it after a short delay. Inventory changes
 * rerun Init with the same list and selection, and clicking another item moves the highlight and
 * reloads the info panel.
 */
using UnityEngine;
using DB;
using System.Collections.Generic;
using I2.Loc;

public class EquipmentForgeContent : MonoBehaviour {

    public GameObject template;
    public UIGrid grid;
    public UIScrollView scrollView;

    public EquipmentForgeInfo info;

    /// <summary>
    /// ID of the selected scroll; it survives grid rebuilds and is read by the dialog when it
    /// hides.
    /// </summary>
    public int currentSelectInfoID;

    public EquipmentScrollComponent current;
    private List<EquipmentScrollComponent> contentList;

    private List<ConfigEquipmentScrollInfo> infos;

    /// <summary>
    /// A non-zero targetSelectInfoID replaces the selection, but clear=true overrides it with 0, so
    /// the first entry gets picked.
    /// </summary>
    public void Init(List<ConfigEquipmentScrollInfo> infos,bool clear = false,int targetSelectInfoID = 0)
    {
        this.infos = infos;

        if(targetSelectInfoID != 0)
        {
            this.currentSelectInfoID = targetSelectInfoID;
        }

        current = null;

        if(clear)
        {
            this.currentSelectInfoID = 0;
        }


        scrollView.ResetPosition();
        ClearGrid();
        // The list is recreated on each call after the old grid children are removed.
        contentList = new List<EquipmentScrollComponent>();

        for(int i=0;i<infos.Count;i++)
        {
            GameObject obj = NGUITools.AddChild(grid.gameObject, template);
            obj.SetActive(true);

            var component = obj.GetComponent<EquipmentScrollComponent>();
            component.OnSelectedHandler = OnSelectedHandler;
            contentList.Add(component);
            component.FeedData(new EquipmentScrollComponetData(infos[i]));

            // Matching by internalId lets the selection survive a rebuild with fresh component
            // instances.
            if (component.scrollInfo.internalId == currentSelectInfoID)
            {
                current = component;
                current.Select = true;
            }
        }

        //当没有任何图纸时，可能出现Info未初始化的情况
        if (contentList.Count > 0)
        {
            // With no match, the first entry becomes current and its ID is stored.
            if (current == null)
            {
                current = contentList[0];
                current.Select = true;
                currentSelectInfoID = current.scrollInfo.internalId;
            }

            info.Init(current.scrollInfo.internalId);
        }
        else
        {
            // Init(0) hides the info panel and still resets its bottom area.
            info.Init(0);
        }

        grid.repositionNow = true;
       
        if(current != null)
        {
            // Centering runs 0.05 s later, after repositionNow has been requested, and reads
            // current again when it fires.
            Utils.ExecuteInSecs(0.05f, () => 
            {
                if (current != null)
                {
                    CenterOn(current.transform);
                }
            });
        }

        // Remove-then-add keeps one subscription per event across repeated Init calls.
        DBManager.inst.DB_Inventory.onDataRemoved -= OnInventoryChanged;
        DBManager.inst.DB_Inventory.onDataRemoved += OnInventoryChanged;

        DBManager.inst.DB_Inventory.onDataChanged -= OnInventoryChanged;
        DBManager.inst.DB_Inventory.onDataChanged += OnInventoryChanged;
    }

    void OnInventoryChanged(long uid,long itemId)
    {
        Init(this.infos,false, currentSelectInfoID);
    }

    public void Dispose()
    {
        DBManager.inst.DB_Inventory.onDataRemoved -= OnInventoryChanged;
        DBManager.inst.DB_Inventory.onDataChanged -= OnInventoryChanged;

        info.Dispose();
    }

    void OnSelectedHandler(EquipmentScrollComponent selected)
    {
        // Clicking the item that is already selected does nothing.
        if (current != null && current.scrollInfo.internalId != selected.scrollInfo.internalId)
        {
            currentSelectInfoID = selected.scrollInfo.internalId;

            current.Select = false;
            current = selected;
            current.Select = true;
            info.Init(current.scrollInfo.internalId);
        }
    }

    private void ClearGrid()
    {
        UIUtils.CleanGrid(grid);
    }

    /// <summary>
    /// Centers the scroll view on the specified target.
    /// </summary>
    public void CenterOn(Transform target)
    {
        if (scrollView != null && scrollView.panel != null)
        {
            // The midpoint of corners 1 and 2 serves as the reference point the target is moved
            // to.
            Vector3[] corners = scrollView.panel.worldCorners;
            Vector3 panelBottom = (corners[1] + corners[2]) * 0.5f;
            CenterOn(target, panelBottom);
        }
    }

    /// <summary>
    /// Centers the scroll view on the specified target. Call this function when panel clipping is used.
    /// </summary>
    void CenterOn(Transform target, Vector3 panelBottom)
    {
        if (target != null && scrollView != null && scrollView.panel != null)
        {
            Transform panelTrans = scrollView.panel.cachedTransform;
            Vector3 worldPos = panelTrans.InverseTransformPoint(target.position);
            Vector3 offset = panelTrans.InverseTransformPoint(panelBottom);
            // Offset of the target from the reference point, both in panel-local space.
            Vector3 localPos = worldPos - offset;

            // Constrain on drag
            if (!scrollView.canMoveHorizontally) localPos.x = 0f;
            if (!scrollView.canMoveVertically) localPos.y = 0f;

            localPos.z = 0f;

            // add height offset to make content middle show

            localPos.y += grid.cellHeight / 2;

            // Half a cell height is added so the item's middle lines up. The panel moves by
            // -localPos while the clip offset moves by +localPos, so the visible content shifts
            // without the clip area drifting.
            panelTrans.localPosition = panelTrans.localPosition - localPos;

            //Fix the clip offset.
            Vector4 newClip = scrollView.panel.clipOffset;
            newClip.x += localPos.x;
            newClip.y += localPos.y;
            scrollView.panel.clipOffset = newClip;

            // Pulls the view back inside the content bounds if the move overshoots them.
            scrollView.RestrictWithinBounds(true);
        }
    }
}
