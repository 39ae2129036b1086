/*
 * Shows up to four resource amounts. Each non-empty string is formatted with Utils.FormatThousands
 * into the first UILabel under its object. A null or empty string hides that object instead. The
 * grid, if assigned, is repositioned afterwards so the layout is rebuilt after the visibility
 * changes.
 */
using UnityEngine;
using System;

public class ResourceComponent : ComponentRenderBase
{
    public GameObject food;
    public GameObject wood;
    public GameObject ore;
    public GameObject silver;
    public UIGrid grid;

    public override void Init()
    {
        base.Init();
        var local = data as ResourceComponentData;
        // The label is written only after the object is activated, and a hidden entry keeps its
        // old text.
        if (!String.IsNullOrEmpty(local.food))
        {
            food.SetActive(true);
            food.GetComponentInChildren<UILabel>().text = Utils.FormatThousands(local.food);
        }
        else
        {
            food.SetActive(false);
        }
        
        if (!string.IsNullOrEmpty(local.wood))
        {
            wood.SetActive(true);
            wood.GetComponentInChildren<UILabel>().text = Utils.FormatThousands(local.wood);
        }
        else
        {
            wood.SetActive(false);
        }

        if (!string.IsNullOrEmpty(local.ore))
        {
            ore.SetActive(true);
            ore.GetComponentInChildren<UILabel>().text = Utils.FormatThousands(local.ore);
        }
        else
        {
            ore.SetActive(false);
        }

        if (!string.IsNullOrEmpty(local.silver))
        {
            silver.SetActive(true);
            silver.GetComponentInChildren<UILabel>().text = Utils.FormatThousands(local.silver);
        }
        else
        {
            silver.SetActive(false);
        }

        // The grid is optional; without it the objects keep their current positions.
        if (grid != null)
        {
            grid.Reposition();
        }
    }
}

public class ResourceComponentData : IComponentData
{
    /// <summary>
    /// Null or empty hides the entry; any other value must suit Utils.FormatThousands.
    /// </summary>
    public string food;
    public string wood;
    public string ore;
    public string silver;
}
