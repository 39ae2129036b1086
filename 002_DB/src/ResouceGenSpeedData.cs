/*
 * Computes the production rates of one resource building from config. The base rate is stored per
 * second, and the InHour properties multiply by 3600 and round. SetData picks the resource type
 * from the building type and loads the level's base rate and the building's gen_boost; Refresh
 * reloads them after the building changes. GenerateSpeed combines the percentage and flat benefits
 * of the resource's calc key, the alliance bonus and gen_boost, and the other properties split out
 * single contributions, read from config each time they are accessed.
 */
using UnityEngine;
using ProtoBuf;
using Database;
using System;
using DB;

public class ResouceGenSpeedData 
{
	[HideInInspector]
	private CityManager.BuildingItem mBuildingItem;
    private double generateSpeed;
    private double baseGenSpeed;
    private double gen_boost;
    /// <summary>
    /// Also selects the benefit key; a building type not listed in SetData keeps the previous type,
    /// which is Food by default.
    /// </summary>
    private ResType type = ResType.Food ;
    public enum ResType 
	{
		Food,
		Wood,
		Ore,
		Silver,
	}

    private enum BenefitValueType 
    {
        vip,
        telent,
        research,
        equip,
        fortress,
    }

	/// <summary>
	/// Seconds per hour, used to turn hourly config rates into per-second ones and back.
	/// </summary>
	private static float ONE_HOUR = 60 * 60;



	public void SetData(CityManager.BuildingItem mBuildingItem)
	{
		this.mBuildingItem = mBuildingItem;
		switch (mBuildingItem.mType)
		{
			case "farm":
				type = ResType.Food;
				break;
			case "lumber_mill":
				type = ResType.Wood;
				break;
			case "mine":
				type = ResType.Ore;
				break;
			case "house":
				type = ResType.Silver;
				break;
		}
		
		UpdateData();
	}

	public void Refresh()
	{
		UpdateData();
	}
	private void UpdateData()
	{
		// Without a building item, the previous rates stay as they were.
		if (mBuildingItem == null)
			return;

		var building = ConfigManager.inst.DB_Building.GetData(mBuildingItem.mType, mBuildingItem.mLevel);
        // A level that generates 360 per hour gives 0.1 per second.
        baseGenSpeed = building.GenerateInHour/ONE_HOUR;
		// Only the first gen_boost entry is used; without one the boost is 0.
		gen_boost = 0;
		foreach(var en in  mBuildingItem.inBuildingData)
		{
			if ("gen_boost" == en.type)
			{
				// double.Parse throws on text that is not a number in the current culture's
				// format.
				gen_boost = (double.Parse(en.value));
				break;
			}
		}
		
	}
    #region base

    public double BaseSpeed { get { return baseGenSpeed; }}

    public double BaseSpeedInHour
    {
        get
        {
            double t = baseGenSpeed * ONE_HOUR;
            // Math.Round rounds half to even by default, so 2.5 becomes 2 and 3.5 becomes 4.
            return Math.Round(t);
        }
    }

    #endregion

    #region with boost

    public double GenerateSpeedInHour
    {
        get
        {
            double t = this.GenerateSpeed * ONE_HOUR;
            return Math.Round(t);
            
        }
    }

    public double GenerateSpeed {
        get {
            float percent = 0;
            float value = 0;
            percent = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage(GetKey()) + AllianceBuildUtils.GetMyAllianceBenefit("prop_resource_generation_percent");
            value = ConfigManager.inst.DB_BenefitCalc.GetBenefitValue(GetKey());
            // Example: a base of 0.1 per second, percent 0.2, gen_boost 0.5 and a flat value of 0
            // give 0.1 * 1.2 * 1.5 = 0.18 per second, which is 648 per hour. The result is also
            // written to generateSpeed on every read.
            generateSpeed = baseGenSpeed * (1 + percent) * (1 + gen_boost) + value;
            return generateSpeed;
        }
    }

    public double TotalBenefitSpeedInHour
    {
        get
        {
            // Everything above the base rate: with the GenerateSpeed example numbers, (0.18 - 0.1)
            // * 3600 = 288 per hour.
            double result = this.GenerateSpeed - baseGenSpeed;
            return Math.Round(result * ONE_HOUR);
        }
    }
    #endregion

    #region equip
    public double EquipmentBenefitInHour 
    {
        get 
        {
            return Math.Round(GetenefitValue(BenefitValueType.equip) * ONE_HOUR);
        }
    }
    #endregion

    #region fortress
    public double FortressBenefittInHour 
    {
        get 
        {
            return Math.Round(GetenefitValue(BenefitValueType.fortress) * ONE_HOUR);
        }
    }
    #endregion

    #region item
    public double ItemGenerateSpeedInHour
    {
        get
        {
            float percent = 0;
            float value = 0;
            percent = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage(GetKey());
            value = ConfigManager.inst.DB_BenefitCalc.GetBenefitValue(GetKey());
            // Only the gen_boost share, using the config percent but not the alliance bonus: 0.1 *
            // 1.2 * 0.5 * 3600 = 216 per hour.
            double s = baseGenSpeed * (1 + percent) * gen_boost;
            return Math.Round(s * ONE_HOUR);
        }
    }

    #endregion

    #region benefit value convert method
    /// <summary>
    /// Returns base * x + y for one benefit source. Here x sums that source's percentage over the
    /// benefit ids in param1, and y sums its value over the ids in param2. Empty ids are skipped,
    /// and a missing calc entry gives 0. Example: a base of 0.1 per second, vip percentages of 0.1
    /// and 0.05, and one vip value of 0.02 give 0.1 * 0.15 + 0.02 = 0.035 per second, which is 126
    /// per hour.
    /// </summary>
    private double GetenefitValue(BenefitValueType type)
    {
        BenefitCalcInfo infoCalc = ConfigManager.inst.DB_BenefitCalc.GetData(GetKey());
        if (infoCalc == null)
        {
            return 0;
        }
        //base * (x) + y

        double result = 0;
        float boost_percent = 0;
        float boost_value = 0;

        //x
        BenefitInfo benefitInfo = null;
        if (infoCalc.param1 != null)
        {
            for (int i = 0; i < infoCalc.param1.Length; i++)
            {
                string id = infoCalc.param1[i];
                if (!string.IsNullOrEmpty(id))
                {
                    benefitInfo = DBManager.inst.DB_Local_Benefit.Get(id);
                    switch (type)
                    {
                        case BenefitValueType.vip:
                            boost_percent += benefitInfo.vip.value;
                            break;
                        case BenefitValueType.telent:
                            boost_percent += benefitInfo.hero.value;
                            break;
                        case BenefitValueType.research:
                            boost_percent += benefitInfo.research.value;
                            break;
                        case BenefitValueType.equip:
                            boost_percent += benefitInfo.equipment.value;
                            break;
                        default:
                            break;
                    }
                }
            }
            // Fortress takes nothing from the ids; its x is the alliance resource generation
            // percentage, added only when param1 exists, and its y stays 0.
            if (type == BenefitValueType.fortress)
            {
                boost_percent += AllianceBuildUtils.GetMyAllianceBenefit("prop_resource_generation_percent");
            }
        }

        //y
        if (infoCalc.param2 != null)
        {
            for (int i = 0; i < infoCalc.param2.Length; i++)
            {
                string id = infoCalc.param2[i];
                if (!string.IsNullOrEmpty(id))
                {
                    benefitInfo = DBManager.inst.DB_Local_Benefit.Get(id);
                    switch (type)
                    {
                        case BenefitValueType.vip:
                            boost_value += benefitInfo.vip.value;
                            break;
                        case BenefitValueType.telent:
                            boost_value += benefitInfo.hero.value;
                            break;
                        case BenefitValueType.research:
                            boost_value += benefitInfo.research.value;
                            break;
                        case BenefitValueType.equip:
                            boost_value += benefitInfo.equipment.value;
                            break;
                    }
                }
            }
        }

        result = baseGenSpeed * boost_percent + boost_value;
        return result;

    }

    /// <summary>
    /// Config key of the benefit calculation for the current resource type, shared by all the
    /// benefit lookups.
    /// </summary>
    private string GetKey()
    {
        string key = string.Empty;
        switch (type)
        {
            case ResType.Food:
                key = "calc_food_generation";
                break;
            case ResType.Wood:
                key = "calc_wood_generation";
                break;
            case ResType.Ore:
                key = "calc_ore_generation";
                break;
            case ResType.Silver:
                key = "calc_silver_generation";
                break;
        }

        return key;
    }
    #endregion

    #region vip
    public double VipGenerateSpeedInHour
    {
        get
        {
            return Math.Round(GetenefitValue(BenefitValueType.vip) * ONE_HOUR);
        }
    }
	#endregion

    #region research
    public double ResearchGenerateSpeedInHour
    {
        get
        {
            return Math.Round(GetenefitValue(BenefitValueType.research) * ONE_HOUR);
        }
    }
    #endregion

    #region telent
    public double TelentGenerateSpeedInHour
    {
        get
        {
            return Math.Round(GetenefitValue(BenefitValueType.telent) * ONE_HOUR);
        }
    }
    #endregion

    
}
