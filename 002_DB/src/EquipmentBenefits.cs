/*
 * Fills a grid with one cloned benefit row per benefit pair, feeds each row its pair, and asks the
 * grid to lay the rows out. Init clears the grid first, so calling it again replaces the rows.
 * Dispose only releases each row's icon and leaves the rows in place.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;
using Mail;

public class EquipmentBenefits :MonoBehaviour
{
    public UIGrid grid;
    public EquipmentBenefitComponent template;
    private List<EquipmentBenefitComponent> benefitsComponentList;

    public void Init(Benefits benefits)
    {
        ClearGrid();
        List<Benefits.BenefitValuePair> list = benefits.GetBenefitsPairs();
        this.benefitsComponentList = new List<EquipmentBenefitComponent>();
        for (int i = 0; i < list.Count; i++)
        {
            // The clone copies the template's active state, so it is switched on explicitly.
            GameObject go = NGUITools.AddChild(this.grid.gameObject, this.template.gameObject);
            go.SetActive(true);
            EquipmentBenefitComponent item = go.GetComponent<EquipmentBenefitComponent>();
            item.FeedData(new EquipmentBenefitComponentData(list[i]));
            this.benefitsComponentList.Add(item);
        }

        // Asks the grid to reposition its children on its next update instead of now.
        this.grid.repositionNow = true;
    }


    public void Dispose()
    {
        if(benefitsComponentList != null)
        {
            benefitsComponentList.ForEach((obj) =>
            {
                obj.Dispose();
            });
        }
    }

    private void ClearGrid()
    {

        UIUtils.CleanGrid(grid);
    }
}
