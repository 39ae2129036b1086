/*
 * Builds the per-level upgrade tables shown in building info dialogs and picks the dialog resource
 * path for a building type. A caller uses GetAssetName for the dialog path and looks up the same
 * type key in PrepareDataMap to get a preparer. It then calls that preparer with a BuildingInfo
 * whose Type names the building, and the preparer replaces both ref arguments with a localized
 * header row and one string row per level from 1 to 30. Each row reads ConfigManager's building
 * table under the ID Type_level. Most rows end with a cumulative power column from
 * GetPowerValueString, and benefit cells are formatted through the property table by
 * GetBenefitDisplayString.
 */
using System.Collections.Generic;
using System;
using DB;

public class BuildingInfoUtils
{
    /// <summary>
    /// Common signature of every table preparer. Both outputs are ref so the preparer can assign
    /// new objects, and every preparer in this class does, so whatever the caller passed in is
    /// replaced. In each preparer the header and every row array have the same number of columns,
    /// so the header lines up with each row.
    /// </summary>
    public delegate void PrepareDataAction(ref string[] headerData, ref List<string[]> elementsData, BuildingInfo buildingInfo);
    /// <summary>
    /// Maps a building type key to the resource path of its info dialog, and several types share
    /// one dialog. For example, barracks, range, stables, workshop and sanctum all open
    /// TroopBuildingInfoDlg. The default comparer is case-sensitive, so "Farm" does not match
    /// "farm" and falls through to the base dialog in GetAssetName.
    /// </summary>
    public static Dictionary<string, string> AssetMap = new Dictionary<string, string>()
    {
        { "stronghold", "BuildingInfo/BuildingInfoStronghold" },
        { "university", "BuildingInfo/UniversityBuildingInfoDlg" },
        { "watchtower", "BuildingInfo/WatchTowerBuildingInfoDlg" },
        { "barracks", "BuildingInfo/TroopBuildingInfoDlg" },
        { "range", "BuildingInfo/TroopBuildingInfoDlg" },
        { "stables", "BuildingInfo/TroopBuildingInfoDlg" },
        { "workshop", "BuildingInfo/TroopBuildingInfoDlg" },
        { "sanctum", "BuildingInfo/TroopBuildingInfoDlg" },
        { "fortress", "BuildingInfo/TrapBuildingInfoDlg" },
        { "wish_well", "BuildingInfo/WishWellBuildingInfoDlg" },
        { "farm", "BuildingInfo/ResourceBuildingInfoDlg" },
        { "mine", "BuildingInfo/ResourceBuildingInfoDlg" },
        { "house", "BuildingInfo/ResourceBuildingInfoDlg" },
        { "lumber_mill", "BuildingInfo/ResourceBuildingInfoDlg" },
        { "military_tent", "BuildingInfo/MilitaryTentBuildingInfoDlg" },
        { "hospital", "BuildingInfo/HospitalBuildingInfoDlg" },
        { "walls", "BuildingInfo/WallBuildingInfoDlg" },
        { "war_rally", "BuildingInfo/WarRallyBuildingInfoDlg" },
        { "marketplace", "BuildingInfo/MarketBuildingInfoDlg" },
        { "embassy", "BuildingInfo/EmbassyBuildingInfoDlg" },
        { "storehouse", "BuildingInfo/StoreHouseBuildingInfoDlg" },
        { "dragon_lair", "BuildingInfo/DragonLiarBuildingInfoDlg" },
        { "forge", "BuildingInfo/ForgeBuildingInfoDlg" },
    };

    /// <summary>
    /// Maps a building type key to the method that fills its upgrade table. The keys match
    /// AssetMap's except sanctum, which has a dialog path there but no entry here, so looking up
    /// sanctum in this map finds nothing.
    /// </summary>
    public static Dictionary<string, PrepareDataAction> PrepareDataMap = new Dictionary<string, PrepareDataAction>()
    {
        { "farm", PrepareResourceData},
        { "lumber_mill", PrepareResourceData},
        { "mine", PrepareResourceData},
        { "house", PrepareResourceData},
        { "hospital", PrepareHospitalData},
        { "military_tent", PrepareMilitaryTentData},
        { "walls", PrepareWallsData},
        { "barracks", PrepareTroopData},
        { "range", PrepareTroopData},
        { "stables", PrepareTroopData},
        { "workshop", PrepareTroopData},
        { "fortress", PrepareTrapData},
        { "university", PrepareUniversityData},
        { "forge", PrepareForgeData},
        { "watchtower", PrepareWatchTowerData},
        { "marketplace", PrepareMarketData},
        { "embassy", PrepareEmbassyData},
        { "war_rally", PrepareWarRallyData},
        { "wish_well", PrepareWishWellData},
        { "dragon_lair", PrepareDragonLiarData},
        { "storehouse", PrepareStoreHouseData},
        { "stronghold", PrepareStrongHoldData},
    };

    /// <summary>
    /// Returns the mapped dialog path, or the generic BuildingInfoBaseDlg path for any type without
    /// an entry. For example, "sanctum" yields the troop dialog and an unknown "xyz" yields the
    /// base dialog. A null key makes ContainsKey throw ArgumentNullException.
    /// </summary>
    public static string GetAssetName(string buildingType)
    {
        if (AssetMap.ContainsKey(buildingType))
        {
            return AssetMap[buildingType];
        }
        else
        {
            return "BuildingInfo/BuildingInfoBaseDlg";
        }
    }

    /// <summary>
    /// Storehouse table: for each level, the protected amount in Benefit_Value_1 is converted into
    /// a quantity of each of the four resources by dividing it by that resource's load factor from
    /// the game config.
    /// </summary>
    public static void PrepareStoreHouseData(ref string[] headerData, ref List<string[]> elementsData, BuildingInfo buildingInfo)
    {
        headerData = new string[]
        {
            Utils.XLAT("upgrade_info_level_subtitle"),
            Utils.XLAT("id_food"),
            Utils.XLAT("id_wood"),
            Utils.XLAT("id_ore"),
            Utils.XLAT("id_silver"),
            Utils.XLAT("upgrade_info_power_subtitle")
        };

        elementsData = new List<string[]>();

        // The four load factors do not depend on level, so they are read once before the loop. The
        // divisions below are integer divisions and truncate: a protection of 10,000 with a
        // food_load of 3 shows 3,333. A load of zero would throw DivideByZeroException.
        int food_load = ConfigManager.inst.DB_GameConfig.GetData("food_load").ValueInt;
        int wood_load = ConfigManager.inst.DB_GameConfig.GetData("wood_load").ValueInt;
        int ore_load = ConfigManager.inst.DB_GameConfig.GetData("ore_load").ValueInt;
        int silver_load = ConfigManager.inst.DB_GameConfig.GetData("silver_load").ValueInt;

        // Rows cover levels 1 through 30 inclusive, and each level record is read by the ID
        // Type_level; for example, type farm at level 7 reads farm_7. The other preparers use the
        // same loop.
        for (int i = 1; i <= 30; ++i)
        {
            string internalID = buildingInfo.Type + "_" + i;
            BuildingInfo bc = ConfigManager.inst.DB_Building.GetData(internalID);
            // The cast truncates the double benefit value toward zero before any division, so
            // 999.9 becomes 999.
            int protectionNumber = (int)bc.Benefit_Value_1;
            elementsData.Add(new string[] { i.ToString(), Utils.FormatThousands((protectionNumber / food_load).ToString()), Utils.FormatThousands((protectionNumber / wood_load).ToString()), Utils.FormatThousands((protectionNumber / ore_load).ToString()),
                Utils.FormatThousands((protectionNumber / silver_load).ToString()), GetPowerValueString(bc, bc.Building_Lvl) });
        }
    }

    /// <summary>
    /// Shared by farm, lumber_mill, mine and house. The two middle headers are the names of the
    /// benefit properties in slots 1 and 2 of the passed-in building, and each row formats that
    /// level's two benefit values and then the cumulative power.
    /// </summary>
    public static void PrepareResourceData(ref string[] headerData, ref List<string[]> elementsData, BuildingInfo buildingInfo)
    {
        // int.Parse throws FormatException when a benefit ID is empty or not numeric, so the
        // passed building must have numeric IDs in both slots before any row is built.
        PropertyDefinition benefitProperty_1 = ConfigManager.inst.DB_Properties[int.Parse(buildingInfo.Benefit_ID_1)];
        PropertyDefinition benefitProperty_2 = ConfigManager.inst.DB_Properties[int.Parse(buildingInfo.Benefit_ID_2)];
        headerData = new string[]
        {
            Utils.XLAT("upgrade_info_level_subtitle"),
            benefitProperty_1.Name,
            benefitProperty_2.Name,
            Utils.XLAT("upgrade_info_power_subtitle"),
        };

        elementsData = new List<string[]>();
        for (int i = 1; i <= 30; ++i)
        {
            // Headers come from the passed building's benefit IDs, but each cell uses that level's
            // own IDs. The columns therefore stay consistent only while every level of a type
            // keeps the same benefit IDs in the same slots.
            string internalID = buildingInfo.Type + "_" + i;
            BuildingInfo bc = ConfigManager.inst.DB_Building.GetData(internalID);
            elementsData.Add(new string[] { i.ToString(), GetBenefitDisplayString(bc.Benefit_ID_1, bc.Benefit_Value_1), GetBenefitDisplayString(bc.Benefit_ID_2, bc.Benefit_Value_2), GetPowerValueString(bc, bc.Building_Lvl) });
        }
    }

    /// <summary>
    /// Hospital table: the same layout as the resource table, but with a single benefit column
    /// taken from slot 1.
    /// </summary>
    public static void PrepareHospitalData(ref string[] headerData, ref List<string[]> elementsData, BuildingInfo buildingInfo)
    {
        PropertyDefinition benefitProperty_1 = ConfigManager.inst.DB_Properties[int.Parse(buildingInfo.Benefit_ID_1)];
        headerData = new string[]
        {
            Utils.XLAT("upgrade_info_level_subtitle"),
            benefitProperty_1.Name,
            Utils.XLAT("upgrade_info_power_subtitle"),
        };

        elementsData = new List<string[]>();
        for (int i = 1; i <= 30; ++i)
        {
            string internalID = buildingInfo.Type + "_" + i;
            BuildingInfo bc = ConfigManager.inst.DB_Building.GetData(internalID);
            elementsData.Add(new string[] { i.ToString(), GetBenefitDisplayString(bc.Benefit_ID_1, bc.Benefit_Value_1), GetPowerValueString(bc, bc.Building_Lvl) });
        }
    }

    /// <summary>
    /// Military tent table: two benefit columns from slots 1 and 2, laid out like the resource
    /// table.
    /// </summary>
    public static void PrepareMilitaryTentData(ref string[] headerData, ref List<string[]> elementsData, BuildingInfo buildingInfo)
    {
        PropertyDefinition benefitProperty_1 = ConfigManager.inst.DB_Properties[int.Parse(buildingInfo.Benefit_ID_1)];
        PropertyDefinition benefitProperty_2 = ConfigManager.inst.DB_Properties[int.Parse(buildingInfo.Benefit_ID_2)];
        headerData = new string[]
        {
            Utils.XLAT("upgrade_info_level_subtitle"),
            benefitProperty_1.Name,
            benefitProperty_2.Name,
            Utils.XLAT("upgrade_info_power_subtitle"),
        };

        elementsData = new List<string[]>();
        for (int i = 1; i <= 30; ++i)
        {
            string internalID = buildingInfo.Type + "_" + i;
            BuildingInfo bc = ConfigManager.inst.DB_Building.GetData(internalID);
            elementsData.Add(new string[] { i.ToString(), GetBenefitDisplayString(bc.Benefit_ID_1, bc.Benefit_Value_1), GetBenefitDisplayString(bc.Benefit_ID_2, bc.Benefit_Value_2), GetPowerValueString(bc, bc.Building_Lvl) });
        }
    }

    /// <summary>
    /// The header uses a fixed localized defense title rather than a property name. The cells still
    /// format benefit slot 1 through the property table, so each level's Benefit_ID_1 must parse as
    /// an int.
    /// </summary>
    public static void PrepareWallsData(ref string[] headerData, ref List<string[]> elementsData, BuildingInfo buildingInfo)
    {
        headerData = new string[]
        {
            Utils.XLAT("upgrade_info_level_subtitle"),
            Utils.XLAT("upgrade_info_wall_defense_subtitle"),
            Utils.XLAT("upgrade_info_power_subtitle"),
        };

        elementsData = new List<string[]>();
        for (int i = 1; i <= 30; ++i)
        {
            string internalID = buildingInfo.Type + "_" + i;
            BuildingInfo bc = ConfigManager.inst.DB_Building.GetData(internalID);
            elementsData.Add(new string[] { i.ToString(), GetBenefitDisplayString(bc.Benefit_ID_1, bc.Benefit_Value_1), GetPowerValueString(bc, bc.Building_Lvl) });
        }
    }

    /// <summary>
    /// Troop building table: the middle column is the unit name that BarracksManager reports as
    /// unlocked by this building type at each level. The level records supply only the power
    /// column.
    /// </summary>
    public static void PrepareTroopData(ref string[] headerData, ref List<string[]> elementsData, BuildingInfo buildingInfo)
    {
        headerData = new string[]
        {
            Utils.XLAT("upgrade_info_level_subtitle"),
            Utils.XLAT("barracks_building_info_upgrade_bonuses_name"),
            Utils.XLAT("upgrade_info_power_subtitle"),
        };

        elementsData = new List<string[]>();
        for (int i = 1; i <= 30; ++i)
        {
            string internalID = buildingInfo.Type + "_" + i;
            BuildingInfo bc = ConfigManager.inst.DB_Building.GetData(internalID);
            
            // The unlock query takes the passed-in building's Type together with the loop level,
            // not fields of the per-level record bc.
            string unlockName = BarracksManager.Instance.GetBuildingUnlockUnitName(buildingInfo.Type, i);
			elementsData.Add(new string[] { i.ToString(), unlockName, GetPowerValueString(bc, bc.Building_Lvl) });
        }
    }

    /// <summary>
    /// Trap building table: raw trap capacity from Benefit_Value_1, then the unit unlocked at that
    /// level, then power. Capacity is formatted with double.ToString and thousands grouping rather
    /// than the property formatter.
    /// </summary>
    public static void PrepareTrapData(ref string[] headerData, ref List<string[]> elementsData, BuildingInfo buildingInfo)
    {
        headerData = new string[]
        {
            Utils.XLAT("upgrade_info_level_subtitle"),
            Utils.XLAT("upgrade_info_trap_capacity_subtitle"),
            Utils.XLAT("barracks_building_info_upgrade_bonuses_name"),
            Utils.XLAT("upgrade_info_power_subtitle"),
        };

        elementsData = new List<string[]>();
        for (int i = 1; i <= 30; ++i)
        {
            string internalID = buildingInfo.Type + "_" + i;
            BuildingInfo bc = ConfigManager.inst.DB_Building.GetData(internalID);
            string unlockName = BarracksManager.Instance.GetBuildingUnlockUnitName(buildingInfo.Type, i);
            elementsData.Add(new string[] { i.ToString(), Utils.FormatThousands(bc.Benefit_Value_1.ToString()), unlockName, GetPowerValueString(bc, bc.Building_Lvl) });
        }
    }

    /// <summary>
    /// University table: only the level and the cumulative power; no benefit fields are read.
    /// </summary>
    public static void PrepareUniversityData(ref string[] headerData, ref List<string[]> elementsData, BuildingInfo buildingInfo)
    {
        headerData = new string[]
        {
            Utils.XLAT("upgrade_info_level_subtitle"),
            Utils.XLAT("upgrade_info_power_subtitle"),
        };

        elementsData = new List<string[]>();
        for (int i = 1; i <= 30; ++i)
        {
            string internalID = buildingInfo.Type + "_" + i;
            BuildingInfo bc = ConfigManager.inst.DB_Building.GetData(internalID);
            elementsData.Add(new string[] { i.ToString(), GetPowerValueString(bc, bc.Building_Lvl) });
        }
    }

    /// <summary>
    /// Forge table: two benefit columns from slots 1 and 2, laid out like the resource table.
    /// </summary>
    public static void PrepareForgeData(ref string[] headerData, ref List<string[]> elementsData, BuildingInfo buildingInfo)
    {
        PropertyDefinition benefitProperty_1 = ConfigManager.inst.DB_Properties[int.Parse(buildingInfo.Benefit_ID_1)];
        PropertyDefinition benefitProperty_2 = ConfigManager.inst.DB_Properties[int.Parse(buildingInfo.Benefit_ID_2)];
        headerData = new string[]
        {
            Utils.XLAT("upgrade_info_level_subtitle"),
            benefitProperty_1.Name,
            benefitProperty_2.Name,
            Utils.XLAT("upgrade_info_power_subtitle"),
        };

        elementsData = new List<string[]>();
        for (int i = 1; i <= 30; ++i)
        {
            string internalID = buildingInfo.Type + "_" + i;
            BuildingInfo bc = ConfigManager.inst.DB_Building.GetData(internalID);
            elementsData.Add(new string[] { i.ToString(), GetBenefitDisplayString(bc.Benefit_ID_1, bc.Benefit_Value_1), GetBenefitDisplayString(bc.Benefit_ID_2, bc.Benefit_Value_2), GetPowerValueString(bc, bc.Building_Lvl) });
        }
    }

    /// <summary>
    /// Watchtower table: the columns are a per-level ability text, the benefits in slots 2 and 3,
    /// then power, and slot 1 is not shown. The ability text key is built by appending the level
    /// with no separator, so level 12 looks up watchtower_ability_level12.
    /// </summary>
    public static void PrepareWatchTowerData(ref string[] headerData, ref List<string[]> elementsData, BuildingInfo buildingInfo)
    {
        PropertyDefinition benefitProperty_1 = ConfigManager.inst.DB_Properties[int.Parse(buildingInfo.Benefit_ID_2)];
        PropertyDefinition benefitProperty_2 = ConfigManager.inst.DB_Properties[int.Parse(buildingInfo.Benefit_ID_3)];
        headerData = new string[]
        {
            Utils.XLAT("upgrade_info_level_subtitle"),
            Utils.XLAT("upgrade_info_benefit_subtitle"),
            Utils.XLAT("watchtower_building_info_upgrade_bonuses_name"),
            Utils.XLAT("watchtower_building_info_upgrade_bonuses_2_name"),
            Utils.XLAT("upgrade_info_power_subtitle"),
        };

        elementsData = new List<string[]>();
        for (int i = 1; i <= 30; ++i)
        {
            string internalID = buildingInfo.Type + "_" + i;
            BuildingInfo bc = ConfigManager.inst.DB_Building.GetData(internalID);
            elementsData.Add(new string[] { i.ToString(), Utils.XLAT("watchtower_ability_level" + i), GetBenefitDisplayString(bc.Benefit_ID_2, bc.Benefit_Value_2), GetBenefitDisplayString(bc.Benefit_ID_3, bc.Benefit_Value_3), GetPowerValueString(bc, bc.Building_Lvl) });
        }
    }

    /// <summary>
    /// Marketplace table: two benefit columns from slots 1 and 2, with headers from the passed
    /// building's property names.
    /// </summary>
    public static void PrepareMarketData(ref string[] headerData, ref List<string[]> elementsData, BuildingInfo buildingInfo)
    {
        PropertyDefinition benefitProperty_1 = ConfigManager.inst.DB_Properties[int.Parse(buildingInfo.Benefit_ID_1)];
        PropertyDefinition benefitProperty_2 = ConfigManager.inst.DB_Properties[int.Parse(buildingInfo.Benefit_ID_2)];
        headerData = new string[]
        {
            Utils.XLAT("upgrade_info_level_subtitle"),
            benefitProperty_1.Name,
            benefitProperty_2.Name,
            Utils.XLAT("upgrade_info_power_subtitle"),
        };

        elementsData = new List<string[]>();
        for (int i = 1; i <= 30; ++i)
        {
            string internalID = buildingInfo.Type + "_" + i;
            BuildingInfo bc = ConfigManager.inst.DB_Building.GetData(internalID);
            elementsData.Add(new string[] { i.ToString(), GetBenefitDisplayString(bc.Benefit_ID_1, bc.Benefit_Value_1), GetBenefitDisplayString(bc.Benefit_ID_2, bc.Benefit_Value_2), GetPowerValueString(bc, bc.Building_Lvl) });
        }
    }

    /// <summary>
    /// Embassy table: three benefit columns from slots 1 to 3. All three IDs of the passed building
    /// are parsed for the headers, so each one must be numeric.
    /// </summary>
    public static void PrepareEmbassyData(ref string[] headerData, ref List<string[]> elementsData, BuildingInfo buildingInfo)
    {
        PropertyDefinition benefitProperty_1 = ConfigManager.inst.DB_Properties[int.Parse(buildingInfo.Benefit_ID_1)];
        PropertyDefinition benefitProperty_2 = ConfigManager.inst.DB_Properties[int.Parse(buildingInfo.Benefit_ID_2)];
        PropertyDefinition benefitProperty_3 = ConfigManager.inst.DB_Properties[int.Parse(buildingInfo.Benefit_ID_3)];

        headerData = new string[]
        {
            Utils.XLAT("upgrade_info_level_subtitle"),
            benefitProperty_1.Name,
            benefitProperty_2.Name,
            benefitProperty_3.Name,
            Utils.XLAT("upgrade_info_power_subtitle"),
        };

        elementsData = new List<string[]>();
        for (int i = 1; i <= 30; ++i)
        {
            string internalID = buildingInfo.Type + "_" + i;
            BuildingInfo bc = ConfigManager.inst.DB_Building.GetData(internalID);
            elementsData.Add(new string[] { i.ToString(), GetBenefitDisplayString(bc.Benefit_ID_1, bc.Benefit_Value_1), GetBenefitDisplayString(bc.Benefit_ID_2, bc.Benefit_Value_2), GetBenefitDisplayString(bc.Benefit_ID_3, bc.Benefit_Value_3), GetPowerValueString(bc, bc.Building_Lvl) });
        }
    }

    /// <summary>
    /// War rally table: one benefit column from slot 1.
    /// </summary>
    public static void PrepareWarRallyData(ref string[] headerData, ref List<string[]> elementsData, BuildingInfo buildingInfo)
    {
        PropertyDefinition benefitProperty_1 = ConfigManager.inst.DB_Properties[int.Parse(buildingInfo.Benefit_ID_1)];
        headerData = new string[]
        {
            Utils.XLAT("upgrade_info_level_subtitle"),
            benefitProperty_1.Name,
            Utils.XLAT("upgrade_info_power_subtitle"),
        };

        elementsData = new List<string[]>();
        for (int i = 1; i <= 30; ++i)
        {
            string internalID = buildingInfo.Type + "_" + i;
            BuildingInfo bc = ConfigManager.inst.DB_Building.GetData(internalID);
            elementsData.Add(new string[] { i.ToString(), GetBenefitDisplayString(bc.Benefit_ID_1, bc.Benefit_Value_1), GetPowerValueString(bc, bc.Building_Lvl) });
        }
    }

    /// <summary>
    /// Wish well table: the resource and free-wish columns come from DB_WishWell by level, not from
    /// the building record.
    /// </summary>
    public static void PrepareWishWellData(ref string[] headerData, ref List<string[]> elementsData, BuildingInfo buildingInfo)
    {
        headerData = new string[]
        {
            Utils.XLAT("upgrade_info_level_subtitle"),
            Utils.XLAT("id_food"),
            Utils.XLAT("id_wood"),
            Utils.XLAT("id_ore"),
            Utils.XLAT("id_silver"),
            Utils.XLAT("id_free_wishes"),
            Utils.XLAT("upgrade_info_power_subtitle"),
        };

        elementsData = new List<string[]>();
        for (int i = 1; i <= 30; ++i)
        {
            string internalID = buildingInfo.Type + "_" + i;
            BuildingInfo bc = ConfigManager.inst.DB_Building.GetData(internalID);
            // These cells and the final power cell use plain ToString with no thousands grouping.
            // The power cell is this single level's Power, not the running total that
            // GetPowerValueString gives in the other tables.
            WishWellData wishWellData = ConfigManager.inst.DB_WishWell.GetWishWellDataByLevel(i);
            elementsData.Add(new string[] { i.ToString(), wishWellData.Food.ToString(), wishWellData.Wood.ToString(), wishWellData.Ore.ToString(), wishWellData.Silver.ToString(), wishWellData.FreeGem.ToString(), bc.Power.ToString() });
        }
    }

    /// <summary>
    /// Dragon lair table: the headers are fixed localized titles, and the cells format benefit
    /// slots 1 and 2 of each level.
    /// </summary>
    public static void PrepareDragonLiarData(ref string[] headerData, ref List<string[]> elementsData, BuildingInfo buildingInfo)
    {
        headerData = new string[]
        {
            Utils.XLAT("upgrade_info_level_subtitle"),
            Utils.XLAT("dragon_lair_building_info_upgrade_bonuses_name"),
			Utils.XLAT("dragon_lair_building_info_upgrade_bonuses_2_name"),
            Utils.XLAT("upgrade_info_power_subtitle"),
        };

        elementsData = new List<string[]>();
        for (int i = 1; i <= 30; ++i)
        {
            string internalID = buildingInfo.Type + "_" + i;
            BuildingInfo bc = ConfigManager.inst.DB_Building.GetData(internalID);
            elementsData.Add(new string[] { i.ToString(), GetBenefitDisplayString(bc.Benefit_ID_1, bc.Benefit_Value_1), GetBenefitDisplayString(bc.Benefit_ID_2, bc.Benefit_Value_2), GetPowerValueString(bc, bc.Building_Lvl) });
        }
    }

    /// <summary>
    /// Stronghold table: one benefit column from slot 1, with its header from the passed building's
    /// property name.
    /// </summary>
    public static void PrepareStrongHoldData(ref string[] headerData, ref List<string[]> elementsData, BuildingInfo buildingInfo)
    {
        PropertyDefinition benefitProperty_1 = ConfigManager.inst.DB_Properties[int.Parse(buildingInfo.Benefit_ID_1)];
        headerData = new string[]
        {
            Utils.XLAT("upgrade_info_level_subtitle"),
            benefitProperty_1.Name,
            Utils.XLAT("upgrade_info_power_subtitle"),
        };

        elementsData = new List<string[]>();
        for (int i = 1; i <= 30; ++i)
        {
            string internalID = buildingInfo.Type + "_" + i;
            BuildingInfo bc = ConfigManager.inst.DB_Building.GetData(internalID);
            elementsData.Add(new string[] { i.ToString(), GetBenefitDisplayString(bc.Benefit_ID_1, bc.Benefit_Value_1), GetPowerValueString(bc, bc.Building_Lvl) });
        }
    }

    /// <summary>
    /// Returns the total power of levels 1 through lv, formatted with thousands grouping. Only the
    /// record's Type is used, and each level record is read again and its Power added. For example,
    /// level powers of 100, 150 and 200 give 450 for lv 3. An lv of 0 or less sums nothing.
    /// </summary>
    private static string GetPowerValueString(BuildingInfo buildingInfo, int lv)
    {
        int powerValue = 0;
        // Because each row sums from level 1, a 30-row table makes 1+2+...+30 = 465 of these
        // lookups in total.
        for (int i = 1; i <= lv; ++i)
        {
            string internalID = buildingInfo.Type + "_" + i;
            BuildingInfo bc = ConfigManager.inst.DB_Building.GetData(internalID);
            powerValue += bc.Power;
        }
        return Utils.FormatThousands(powerValue.ToString());
    }

    /// <summary>
    /// Looks up the property by its numeric ID and has it format the value without the property ID
    /// and with a space. Any per-property formatting, such as percent versus number, comes from
    /// that property definition.
    /// </summary>
    private static string GetBenefitDisplayString(string benefitInternalID, double baseValue)
    {
        PropertyDefinition benefitDefine = ConfigManager.inst.DB_Properties[int.Parse(benefitInternalID)];
        return benefitDefine.ConvertToDisplayString(baseValue, includeId:false, includeSpace:true);
    }
}
