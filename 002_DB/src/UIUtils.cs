using DB;
using System;

/// <summary>
/// fast tool class for ngui
/// </summary>
public class UIUtils
{
    /// <summary>
    /// format need/have
    /// if have is smaller than need, it will be shown as red
    /// </summary>
    public static bool FormatResourceRequireLabel(UILabel label,double need, CityResourceInfo.ResourceType resourceType)
    {
        // Reads the resources of the host player's city only, so this label always compares
        // against the local player's stock.
        DB.CityData cData = DBManager.inst.DB_City.Get(PlayerData.inst.cityId);
        var have = (long)cData.resources.GetCurrentResource(resourceType);
        if (need > have)
        {
            // Only the "have" part is tinted red; the "/need" part keeps the label's normal color.
            label.text = "[ff0000]" + Utils.FormatShortThousands((int)have) + "[-]" + "/" +
                             Utils.FormatShortThousands((int)need);
        }
        else
        {
            label.text = Utils.FormatShortThousands((int)have) + "/" + Utils.FormatShortThousands((int)need);
        }
        // True when the city can afford the cost, so callers can enable or disable the action with
        // the same result.
        return need <= have;
    }

    public static void CleanGrid(UIGrid parent)
    {
        // Destroy is deferred to the end of the frame, so the children still count toward the grid
        // until then.
        foreach (UnityEngine.Transform t in parent.GetChildList())
        {
            UnityEngine.Object.Destroy (t.gameObject);
        }
    }
}
