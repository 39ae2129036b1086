// Tests for ConfigTests.cs (issue 9) to add inside class ConfigTests once ConfigManager is in the build
// (it waits on DBManager, PlayerData, ItemBag). They pass against a private build with placeholders.
// Put the class in [Collection("PlayerLoop")]: they Init the shared ConfigManager.
	static void LoadAll()
	{
		ConfigManager.inst.Init();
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
		Assert.Equal(3, lord.LevelForXP(350));
		Assert.Equal(1, lord.LevelForXP(-1));
		Assert.Null(lord.GetHeroPointData("9"));

		ConfigVIP_Level vip = ConfigManager.inst.DB_VIP_Level;
		Assert.Equal(2, vip.VIPInfoForPoints(999).Level);
		Assert.Equal(3, vip.VIPInfoForPoints(int.MaxValue).Level);
		// Below every row the lowest level answers.
		Assert.Equal(1, vip.VIPInfoForPoints(-5).Level);
	}

	[Fact]
	public void BenefitCalculationsApplyThePlayersBenefits()
	{
		LoadAll();
		ConfigBenefitCalc calc = ConfigManager.inst.DB_BenefitCalc;
		DB.BenefitInfo speed = DB.DBManager.inst.DB_Local_Benefit.Get("prop_construction_speed_percent");
		DB.BenefitInfo capacity = DB.DBManager.inst.DB_Local_Benefit.Get("prop_training_capacity_value");
		speed.SetPart(DB.BenefitInfo.SOURCE_RESEARCH, 0.25f);
		capacity.SetPart(DB.BenefitInfo.SOURCE_BUILDING, 40);
		try
		{
			// Times divide by the speed boost, capacities add the flat benefit.
			Assert.Equal(80, calc.GetFinalData(100, "calc_construction_time"));
			Assert.Equal(40, ConfigManager.inst.DB_Unit_Statistics.GetData("infantry_t1").GetTrainLimit());
			Assert.Equal(0.25f, calc.GetBenefitPercentage("calc_construction_time"));
			// An unknown calculation leaves the value as it is.
			Assert.Equal(100.0, calc.GetFinalData(100.0, "calc_unknown"));
		}
		finally
		{
			speed.SetPart(DB.BenefitInfo.SOURCE_RESEARCH, 0);
			capacity.SetPart(DB.BenefitInfo.SOURCE_BUILDING, 0);
		}
	}
