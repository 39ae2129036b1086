/*
 * Parses the shipped config JSON files and checks each table's lookups. Load reads one file by key
 * through Repo.Data and JsonFx into a Hashtable, and each table class builds its indexes from that
 * with BuildDB. LoadAll initialises ConfigManager.inst and feeds it every JSON file in the folder,
 * so the tests that call it see every table, cross-links included. Being in the PlayerLoop
 * collection keeps these tests from running at the same time as the game tests that also use
 * ConfigManager.inst.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Pathfinding.Serialization.JsonFx;
using Xunit;

// The static config tables, each parsed from its shipped JSON under 002_DB/data/config/.
[Collection("PlayerLoop")]
public class ConfigTests
{
	static Hashtable Load(string key)
	{
		return JsonReader.Deserialize<Hashtable>(File.ReadAllText(Game.Tests.Repo.Data("config/" + key + ".json")));
	}

	[Fact]
	public void BuildingLevelsAreFoundByKindAndLevel()
	{
		ConfigBuilding buildings = new ConfigBuilding();
		buildings.BuildDB(Load(ConfigConst.str_config_file_Building));

		BuildingInfo farm2 = buildings.GetData("farm", 2);
		Assert.Equal("farm_2", farm2.ID);
		Assert.Equal(2, farm2.Building_Lvl);
		Assert.Equal("farm", farm2.Building_Type);
		// The internal-id lookup returns the same instance as the kind-and-level lookup, not a
		// copy.
		Assert.Same(farm2, buildings.GetData(farm2.internalId));
		// Upgrading needs the stronghold at the same level, named by its internal id.
		Assert.Equal(buildings.GetData("stronghold", 2).internalId, int.Parse(farm2.Requirement_ID_1));
		// A level past the table's last, or an unknown internal id, gives null instead of
		// throwing.
		Assert.Null(buildings.GetData("farm", 31));
		Assert.Null(buildings.GetData(999999));
	}

	[Fact]
	public void CellsConvertToTheFieldTypes()
	{
		ConfigParse parse = new ConfigParse();
		List<PropertyDefinition> properties;
		parse.Parse(Load(ConfigConst.str_config_file_Properties), out properties);
		// Rows come in internal id order; an enum reads by name.
		Assert.True(properties[0].internalId < properties[1].internalId);
		Assert.Equal(PropertyDefinition.FormatType.Percent, properties.Find(p => p.ID == "prop_construction_speed_percent").Format);

		List<BenefitCalcInfo> calcs;
		parse.Parse(Load(ConfigConst.str_config_file_benefit_calc), out calcs);
		BenefitCalcInfo food = calcs.Find(c => c.ID == "calc_food_generation");
		Assert.Equal(new string[] { "prop_resource_generation_percent" }, food.param1);
		Assert.Equal(new string[] { "prop_food_generation_value" }, food.param2);

		// A repeated id keeps the first row; text numbers read as numbers, an empty cell as 0.
		Hashtable table = new Hashtable();
		// The headers row names the columns; every other key is a row's internal id, here "7" and
		// "9".
		table["headers"] = new ArrayList { "id", "level", "build_time" };
		table["7"] = new ArrayList { "a_1", "3", "" };
		// Both rows use id a_1. byId keeps the first row, with its text "3" read as level 3 and
		// its empty cell as 0, while byInternalId keeps both rows, so its count is 2.
		table["9"] = new ArrayList { "a_1", 4, 10 };
		Dictionary<string, BuildingInfo> byId;
		Dictionary<int, BuildingInfo> byInternalId;
		parse.Parse(table, "ID", out byId, out byInternalId);
		Assert.Equal(3, byId["a_1"].Building_Lvl);
		Assert.Equal(0, byId["a_1"].Build_Time);
		Assert.Equal(2, byInternalId.Count);
	}

	[Fact]
	public void PropertiesAreFoundByIdOrInternalIdAndFormatTheirValues()
	{
		ConfigProperties properties = new ConfigProperties();
		properties.BuildDB(Load(ConfigConst.str_config_file_Properties));

		PropertyDefinition speed = properties["prop_construction_speed_percent"];
		Assert.Same(speed, properties[speed.InternalID]);
		Assert.True(properties.Contains("prop_food_generation_value"));
		Assert.False(properties.Contains("prop_unknown"));
		// No property has internal id 1, so the indexer gives null.
		Assert.Null(properties[1]);
		// 0.05 on a percent property displays as "+5%".
		Assert.Equal("+5%", speed.ConvertToDisplayString(0.05));
		// With these flags a negative value shows its sign followed by a space, and the number
		// gets a thousands separator.
		Assert.Equal("- 1,500", properties["prop_food_storage_value"].ConvertToDisplayString(-1500, false, true));
	}

	[Fact]
	public void InternalIdRangesTellBuildingsItemsAndBenefitsApart()
	{
		ConfigAddress address = new ConfigAddress();
		address.BuildDB(Load(ConfigConst.str_config_file_config_address));
		ConfigBuilding buildings = new ConfigBuilding();
		buildings.BuildDB(Load(ConfigConst.str_config_file_Building));
		int farm = buildings.GetData("farm_1").internalId;

		Assert.True(address.IsBuilding(farm));
		Assert.False(address.IsItem(farm));
		// The farm's benefit id is stored as text, parsed, and then placed in the benefit range.
		Assert.True(address.IsBenefit(int.Parse(buildings.GetData("farm_1").Benefit_ID_1)));
	}

	[Fact]
	public void ShopRowsAreFoundByIdAndByTheItemTheySell()
	{
		ConfigShop shop = new ConfigShop();
		shop.BuildDB(Load(ConfigConst.str_config_file_New_Shop));

		ShopStaticInfo queue = shop.GetShopData("shopitem_build_queue_middle");
		// The same row is reached by its id, by the item it sells and by its internal id, each
		// time as the same instance.
		Assert.Same(queue, shop.GetShopInfoByItemInternalId(queue.Item_InternalId));
		Assert.Same(queue, shop.GetShopDataByInternalId(queue.internalId));
		Assert.Null(shop.GetShopData("shopitem_unknown"));
		Assert.Null(shop.GetShopInfoByItemInternalId(-1));
	}

	static void LoadAll()
	{
		ConfigManager.inst.Init();
		// Every file ending in ConfigConst.str_json_tail is loaded, and its name without the
		// extension becomes the key passed to AddData.
		foreach (string file in Directory.GetFiles(Game.Tests.Repo.Data("config"), "*" + ConfigConst.str_json_tail))
		{
			string key = Path.GetFileNameWithoutExtension(file);
			ConfigManager.inst.AddData(key, Load(key));
		}
	}

	[Fact]
	public void InitAndTheShippedFilesFillTheTables()
	{
		LoadAll();
		ConfigManager config = ConfigManager.inst;

		Assert.Equal(1, config.DB_GameConfig.GetData("food_load").ValueInt);
		Assert.Null(config.DB_GameConfig.GetData("no_such_key"));
		Assert.Equal(300f, config.DB_Items.GetItem("item_speedup_5m").Value);
		// Cross-table check: the shop row for the build queue sells the item whose internal id is
		// that of item_build_queue.
		Assert.Equal(config.DB_Items.GetItem("item_build_queue").internalId, config.DB_Shop.GetShopData("shopitem_build_queue_middle").Item_InternalId);
		Assert.Equal(100, config.DB_ConfigDragon.GetDragonInfoByLevel(2).exp);
		Assert.Equal("1", config.DB_KingdomDefinitions["1"].ID);
	}

	[Fact]
	public void UnitsAreFoundByClassAndTierAndListedPerBuilding()
	{
		LoadAll();
		ConfigUnit_Statistics units = ConfigManager.inst.DB_Unit_Statistics;

		Unit_StatisticsInfo t2 = units.GetData("infantry", 2);
		Assert.Equal("infantry_t2", t2.ID);
		Assert.Equal(TroopType.class_infantry, t2.GetUnitType());
		Assert.Null(units.GetData("infantry", 9));
		// By priority, so tier 1 comes first.
		List<Unit_StatisticsInfo> barracks = units.GetAllUnitStaticsticsInfosByBuildingType("barracks");
		Assert.Equal(new[] { "infantry_t1", "infantry_t2" }, barracks.ConvertAll(u => u.ID));
		Assert.Empty(units.GetAllUnitStaticsticsInfosByBuildingType("stables"));
	}

	[Fact]
	public void LevelsFollowExperienceAndPoints()
	{
		LoadAll();
		ConfigHero_Point lord = ConfigManager.inst.DB_Hero_Point;
		Assert.Equal(5, lord.MaxLevel);
		Assert.Equal(100, lord[2].ExperienceRequired);
		// 350 XP is enough for level 3, while negative XP falls back to level 1.
		Assert.Equal(3, lord.LevelForXP(350));
		Assert.Equal(1, lord.LevelForXP(-1));
		Assert.Null(lord.GetHeroPointData("9"));

		ConfigVIP_Level vip = ConfigManager.inst.DB_VIP_Level;
		// 999 points reach level 2, and int.MaxValue stops at the highest level, 3, instead of
		// running off the table.
		Assert.Equal(2, vip.VIPInfoForPoints(999).Level);
		Assert.Equal(3, vip.VIPInfoForPoints(int.MaxValue).Level);
		// Below every row the lowest level answers.
		Assert.Equal(1, vip.VIPInfoForPoints(-5).Level);
	}
}
