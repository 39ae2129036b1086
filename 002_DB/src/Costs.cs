/*
 * Reads optional food, wood, ore and silver amounts from a JSON object. Each Is*Enough method
 * compares one amount against the player's current city stock of that resource.
 */
using System.Collections;
using Pathfinding.Serialization.JsonFx;

public class Costs:ICustomParse
{
	public int food;
	public int wood;
	public int ore;
	public int silver;
	
    public Costs()
    {
    }
	
	public void Parse(string conent)
	{
		Hashtable dataObject = Utils.Json2Object(conent, true) as Hashtable;
		if(dataObject==null)
			return;
		// A missing key leaves the field at 0, so that check passes whenever the current amount is
		// at least zero.
		if(dataObject.ContainsKey("food"))
			food = int.Parse(dataObject["food"].ToString());
		if(dataObject.ContainsKey("wood"))
			wood = int.Parse(dataObject["wood"].ToString());
		if(dataObject.ContainsKey("ore"))
			ore = int.Parse(dataObject["ore"].ToString());
		if(dataObject.ContainsKey("silver"))
			silver = int.Parse(dataObject["silver"].ToString());
	}
	
	/// <summary>
	/// For example, food 500 against a stock of 300 returns false, and against 500 returns true.
	/// </summary>
	public bool IsFoodEnough()
	{
		return PlayerData.inst.playerCityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.FOOD) >= food;
	}
	
	public bool IsWoodEnough()
	{
		return PlayerData.inst.playerCityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.WOOD) >= wood;
	}
	
	public bool IsOreEnough()
	{
		return PlayerData.inst.playerCityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.ORE) >= ore;
	}
	
	public bool IsSilverEnough()
	{
		return PlayerData.inst.playerCityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.SILVER) >= silver;
	}
	
	public static Costs Build(string content)
    {
		return JsonReader.Deserialize<Costs>(content);
    }
}
