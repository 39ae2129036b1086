/*
 * Fills paired labels with the collected and uncollected amounts of four resources. Null or
 * mismatched data hides the whole object. A missing dictionary or key blanks that single label, so
 * stale text never stays. Collected amounts are formatted with Utils.FormatThousands, and
 * uncollected ones get a leading "+".
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourceWithUnCollectComponent : ComponentRenderBase
{
    public UILabel food;
    public UILabel wood;
    public UILabel ore;
    public UILabel silver;

    public UILabel food1;
    public UILabel wood1;
    public UILabel ore1;
    public UILabel silver1;

    public override void Init()
    {
        base.Init();
        var local = data as ResourceWithUnCollectComponentData;

        // The cast gives null for data of another type as well as for missing data.
        if (local == null)
        {
            this.gameObject.SetActive(false);
            return;
        }

        var collect = local.collect;
        var unCollect = local.un_collect;

        // Each check covers a missing dictionary and a missing key, so one absent resource does
        // not affect the others.
        if (collect != null && collect.ContainsKey("food"))
        {
            food.text = Utils.FormatThousands(collect["food"]);
        }
        else
        {
            food.text = string.Empty;
        }

        if (collect != null && collect.ContainsKey("wood"))
        {
            wood.text = Utils.FormatThousands(collect["wood"]);
        }
        else
        {
            wood.text = string.Empty;
        }

        if (collect != null && collect.ContainsKey("ore"))
        {
            ore.text = Utils.FormatThousands(collect["ore"]);
        }
        else
        {
            ore.text = string.Empty;
        }

        if (collect != null && collect.ContainsKey("silver"))
        {
            silver.text = Utils.FormatThousands(collect["silver"]);
        }
        else
        {
            silver.text = string.Empty;
        }


        // Uncollected amounts go to the second label set (food1, wood1, ...).
        if (unCollect != null && unCollect.ContainsKey("food"))
        {
            // Example: un_collect["food"] = "12000" shows "+" followed by the formatted "12000".
            food1.text = "+" + Utils.FormatThousands(unCollect["food"]);
        }
        else
        {
            food1.text = string.Empty;
        }

        if (unCollect != null && unCollect.ContainsKey("wood"))
        {
            wood1.text = "+" + Utils.FormatThousands(unCollect["wood"]);
        }
        else
        {
            wood1.text = string.Empty;
        }

        if (unCollect != null && unCollect.ContainsKey("ore"))
        {
            ore1.text = "+" + Utils.FormatThousands(unCollect["ore"]);
        }
        else
        {
            ore1.text = string.Empty;
        }

        if (unCollect != null && unCollect.ContainsKey("silver"))
        {
            silver1.text = "+" + Utils.FormatThousands(unCollect["silver"]);
        }
        else
        {
            silver1.text = string.Empty;
        }

    }
}

public class ResourceWithUnCollectComponentData : IComponentData
{
    /// <summary>
    /// Both dictionaries are keyed by "food", "wood", "ore" and "silver", with string amounts.
    /// </summary>
    public Dictionary<string, string> collect;
    public Dictionary<string, string> un_collect;
	
}
