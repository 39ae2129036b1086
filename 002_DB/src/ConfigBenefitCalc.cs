using System;
using System.Collections;
using System.Collections.Generic;
using DB;

/// <summary>
/// Applies the player's benefits to base values by calculation id ("calc_construction_time"…):
/// final = base × (1 + percent) + flat, or base ÷ (1 + percent) + flat for "divide" rows, where
/// percent and flat sum the local benefit totals that the row's param1 and param2 name. An
/// unknown calculation leaves the base value as it is.
/// </summary>
public class ConfigBenefitCalc
{
	[Flags]
	public enum UnitCalcType
	{
		Load = 1,
		Speed = 2
	}

	public struct UnitFinalStruct
	{
		public float load;
		public float speed;
	}

	public const string UNIT_LOAD_CALC_KEY = "calc_troop_load";
	public const string UNIT_SPEED_CALC_KEY = "calc_march_speed";

	private Dictionary<string, BenefitCalcInfo> datas;
	private Dictionary<int, BenefitCalcInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<BenefitCalcInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public BenefitCalcInfo GetData(string id)
	{
		BenefitCalcInfo info = null;
		if (datas != null && id != null)
		{
			datas.TryGetValue(id, out info);
		}
		return info;
	}

	public float GetBenefitPercentage(string calcId)
	{
		BenefitCalcInfo info = GetData(calcId);
		return info == null ? 0 : SumBenefits(info.param1);
	}

	public float GetBenefitValue(string calcId)
	{
		BenefitCalcInfo info = GetData(calcId);
		return info == null ? 0 : SumBenefits(info.param2);
	}

	public double GetFinalData(double baseValue, string calcId)
	{
		BenefitCalcInfo info = GetData(calcId);
		if (info == null)
		{
			return baseValue;
		}
		double boost = 1 + SumBenefits(info.param1);
		double result = info.type == "divide" ? baseValue / boost : baseValue * boost;
		return result + SumBenefits(info.param2);
	}

	public float GetFinalData(float baseValue, string calcId)
	{
		return (float)GetFinalData((double)baseValue, calcId);
	}

	/// <summary>
	/// Whole values round to the nearest.
	/// </summary>
	public int GetFinalData(int baseValue, string calcId)
	{
		return (int)Math.Round(GetFinalData((double)baseValue, calcId));
	}

	/// <summary>
	/// A unit's load and march speed with the player's benefits; the parts not asked for stay 0.
	/// </summary>
	public UnitFinalStruct GetUnitFinalData(string unitId, UnitCalcType calcType)
	{
		UnitFinalStruct result = new UnitFinalStruct();
		Unit_StatisticsInfo unit = ConfigManager.inst.DB_Unit_Statistics.GetData(unitId);
		if (unit == null)
		{
			return result;
		}
		if ((calcType & UnitCalcType.Load) != 0)
		{
			result.load = GetFinalData((float)unit.GatherCapacity, UNIT_LOAD_CALC_KEY);
		}
		if ((calcType & UnitCalcType.Speed) != 0)
		{
			result.speed = GetFinalData(unit.Speed, UNIT_SPEED_CALC_KEY);
		}
		return result;
	}

	private static float SumBenefits(string[] ids)
	{
		float total = 0;
		if (ids == null)
		{
			return total;
		}
		for (int i = 0; i < ids.Length; i++)
		{
			if (!string.IsNullOrEmpty(ids[i]))
			{
				total += (float)DBManager.inst.DB_Local_Benefit.Get(ids[i]).total;
			}
		}
		return total;
	}
}
