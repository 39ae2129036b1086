/*
 * Shows the details of one forging scroll: the equipment it produces, the scroll itself, the
 * equipment's base benefits, the requirements list and the bottom action area. Init(scrollID)
 * loads the scroll config and draws each part, or hides itself for ID 0; the bottom area is
 * initialized in both cases. Dispose releases the child components.
 */
using UnityEngine;
using DB;
using System.Collections.Generic;

public class EquipmentForgeInfo : MonoBehaviour {

    /// <summary>
    /// 装备材料
    /// </summary>
    public EquipmentComponent equipComponent;
    /// <summary>
    /// 图纸材料
    /// </summary>
    public EquipmentScrollComponent scrollEquipment;
    /// <summary>
    /// 装备效果
    /// </summary>
    public EquipmentBenefits benefitContent;

    /// <summary>
    /// 条件
    /// </summary>
    public UICompnent.RequireComponent require;

    /// <summary>
    /// 底部
    /// </summary>
    public EquipmentForgeBottom bottom;

    public UITable table;

    public UIScrollView scrollView;

    /// <summary>
    /// Set by Init and read by every Draw method.
    /// </summary>
    ConfigEquipmentScrollInfo scrollInfo;

    /// <summary>
    /// 是否要显示道具不足的提示
    /// </summary>
    private bool showOwnMessage;

    /// <summary>
    /// 是否显示材料与产出
    /// </summary>
    public bool showOwn = true;

    public void Init(int scrollID = 0)
    {
        if (scrollID != 0)
        {
            this.gameObject.SetActive(true);
            scrollInfo = ConfigManager.inst.DB_EquipmentScroll.GetData(scrollID);

            // Ownership hints appear only when the scroll item is in the bag and showOwn is set.
            showOwnMessage = (ItemBag.Instance.GetItemCount(scrollInfo.itemID) > 0) && showOwn;

            DrawEquipment();
            DrawScroll();
            DrawBenefit();
            DrawRequire(showOwnMessage);

            // The table is repositioned 0.01 s after the children are redrawn and is null-checked
            // again when that runs.
            Utils.ExecuteInSecs(0.01f, () =>
            {
                if(table != null)
                {
                    table.Reposition();
                }
            });
            
                    
            // The scroll view is looked up among the parents on each Init and reset to its start
            // position.
            scrollView = gameObject.GetComponentInParent<UIScrollView>();
            if (scrollView != null)
            {
                scrollView.ResetPosition();
            }
        }
        else
        {
            this.gameObject.SetActive(false);
        }

        if (bottom != null)
        {
            // Runs for ID 0 as well, so the bottom area can still show its construction or forging
            // state.
            bottom.Init(scrollID);
        }
    }

    public void Dispose()
    {
        equipComponent.Dispose();
        scrollEquipment.Dispose();
        benefitContent.Dispose();

        if (bottom != null)
        {
            bottom.Dispose();
        }
    }
    private void DrawEquipment()
    {
        equipComponent.FeedData(new EquipmentComponentData(scrollInfo.equipmenID));
    }

    private void DrawScroll()
    {
        scrollEquipment.FeedData(new EquipmentScrollComponetData(scrollInfo));
    }

    private void DrawBenefit()
    {
        // Benefits come from enhance level 0, the equipment's base properties.
        var props = ConfigManager.inst.DB_EquipmentProperty.GetDataByEquipIDAndEnhanceLevel(scrollInfo.equipmenID, 0);
        var benefits = props.benefits;

        benefitContent.Init(benefits);
    }

    private void DrawRequire(bool showOwnMessage)
    {
        List<RequireComponentData.RequireElement> requirements = new List<RequireComponentData.RequireElement>();

        int queueCount = EquipmentManager.Instance.GetOwnForgeQueue();
        // A queue requirement is added only when no forge queue is owned.
        if (queueCount == 0)
        {
            requirements.Add(new RequireComponentData.RequireElement(RequireComponentData.Requirement.QUEUE, 1,0,showOwnMessage));
        }

        // Steel is listed only when positive and uses the same benefit-adjusted, rounded-up amount
        // as the bottom area's cost.
        if (scrollInfo.steel > 0)
        {
            var steel = Mathf.CeilToInt(ConfigManager.inst.DB_BenefitCalc.GetFinalData(scrollInfo.steel, "calc_crafting_steel_cost"));
            requirements.Add(new RequireComponentData.RequireElement(RequireComponentData.Requirement.STEEL, steel,0, showOwnMessage));
        }

        var materials = scrollInfo.Materials.GetMaterials();
        for (int i = 0; i < materials.Count; i++)
        {
            // Unlike the bottom area's cost table, every material is listed here, including those
            // with no shop entry.
            requirements.Add(new RequireComponentData.RequireElement(RequireComponentData.Requirement.ITEM, materials[i].amount, materials[i].internalID, showOwnMessage));
        }

        require.FeedData(new RequireComponentData(requirements));
    }
}
