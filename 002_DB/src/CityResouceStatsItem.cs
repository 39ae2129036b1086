/*
 * Adds up the hourly production of every city building that yields one resource and shows it with
 * "/h"; GetBuildType also sets the localized resource name label. The total is computed once in
 * Start and is not refreshed afterwards.
 */
using UnityEngine;
using DB;
using I2.Loc;

public class CityResouceStatsItem : MonoBehaviour
{
	public UILabel label;
	public UILabel resName;
	
	public Type type;

	public enum Type
	{
		Food,
		Wood,
		Ore,
		Silver,
	}

	string GetBuildType()
	{
		string buildType = string.Empty;
		switch (type)
		{
			case Type.Food:
				buildType = "farm";
				resName.text = ScriptLocalization.Get("city_stats_total_food_production", false);
				break;
			case Type.Wood:
				buildType = "lumber_mill";
				resName.text = ScriptLocalization.Get("city_stats_total_wood_production", false);
				break;
			case Type.Ore:
				buildType = "mine";
				resName.text = ScriptLocalization.Get("city_stats_total_iron_production", false);
				break;
			case Type.Silver:
				buildType = "house";
				resName.text = ScriptLocalization.Get("city_stats_total_silver_production", false);
				break;
		}
		return buildType;
	}

	void Start()
	{
		var bs = CityManager.inst.GetBuildingsByType(GetBuildType());
		double total = 0;
		for (int i = 0; i < bs.Count; i++)
		{
			ResouceGenSpeedData data = new ResouceGenSpeedData();
			data.SetData(bs[i]);
            // Each building's figure is already rounded, so 100.4 and 50.6 per hour add up to 100
            // + 51 = 151.
            total += data.GenerateSpeedInHour;
		}
		label.text = total.ToString() + "/h";
	}

	void Update()
	{
	}
}
