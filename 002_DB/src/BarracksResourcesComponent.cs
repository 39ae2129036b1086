/*
 * Shows the city's wood, silver, food and ore on four NGUI labels, either as plain holdings or as
 * "owned/cost" pairs. Both public methods look up the player's city record on first use and keep
 * it, then read the current amount of each of the four resources from it. UpdateOwnedResources
 * writes each amount alone in the short thousands format. UpdateCostResources sends each cost and
 * holding through BuildLabelString, which marks any resource the player cannot afford in red.
 */
using UnityEngine;
using DB;
using Kingdoms.CustomeFunction;

public class BarracksResourcesComponent : MonoBehaviour {

    public UILabel wood;
    public UILabel silver;
    public UILabel food;
    public UILabel ore;

    /// <summary>
    /// Filled on the first call to either update method from the player's city ID, and reused
    /// afterwards without another lookup.
    /// </summary>
    private CityData cityData;

    public void UpdateOwnedResources()
    {
        if (cityData == null)
            cityData = DBManager.inst.DB_City.Get(PlayerData.inst.cityId);

        // The resource value is cast to long and then narrowed to int for formatting, so any
        // fraction is dropped before display.
        long woodVal = (long)cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.WOOD);
        long silverVal = (long)cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.SILVER);
        long foodVal = (long)cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.FOOD);
        long oreVal = (long)cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.ORE);

        string woodStr   = Utils.FormatShortThousands((int)woodVal);
        string silverStr = Utils.FormatShortThousands((int)silverVal);
        string foodStr   = Utils.FormatShortThousands((int)foodVal);
        string oreStr    = Utils.FormatShortThousands((int)oreVal);

        wood.text   = woodStr;
        silver.text = silverStr;
        food.text   = foodStr;
        ore.text    = oreStr;
    }

    /// <summary>
    /// The parameters share names with the label fields, so the label writes below need "this." to
    /// reach the fields rather than the floats.
    /// </summary>
    public void UpdateCostResources(float wood, float silver, float food, float ore, bool updateColor = true)
    {
        if (cityData == null)
            cityData = DBManager.inst.DB_City.Get(PlayerData.inst.cityId);
        
        long woodVal = (long)cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.WOOD);
        long silverVal = (long)cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.SILVER);
        long foodVal = (long)cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.FOOD);
        long oreVal = (long)cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.ORE);

        this.wood.text = this.BuildLabelString((long)wood, woodVal);
        this.silver.text = this.BuildLabelString((long)silver, silverVal);
        this.food.text = this.BuildLabelString((long)food, foodVal);
        this.ore.text = this.BuildLabelString((long)ore, oreVal);
    }

    private string BuildLabelString(long cost, long own)
    {
        // With cost 500 and own 300, the owned part is wrapped in NGUI colour markup, giving red
        // "300" then "/500", where "[-]" ends the red before the slash; when cost equals own, no
        // colour is applied.
        if (cost > own)
            return "[FF0000]" + Utils.FormatShortThousands((int)own) + "[-]" + "/" + Utils.FormatShortThousands((int)cost);
        else
            return Utils.FormatShortThousands((int)own) + "/" + Utils.FormatShortThousands((int)cost);
    }
}
