using System.Collections;
using System.Collections.Generic;

public class ConfigAllianceTech
{
	private Dictionary<string, AllianceTechInfo> datas;
	private Dictionary<int, AllianceTechInfo> dicByUniqueId;
	private Dictionary<int, AllianceTechTier> tiers;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<AllianceTechInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public AllianceTechInfo GetItem(int internalId)
	{
		AllianceTechInfo data = null;
		dicByUniqueId.TryGetValue(internalId, out data);
		return data;
	}

	/// <summary>
	/// Highest tier index in the table.
	/// </summary>
	public int maxTier
	{
		get
		{
			int max = 0;
			foreach (AllianceTechInfo info in dicByUniqueId.Values)
			{
				max = System.Math.Max(max, info.TierIndex);
			}
			return max;
		}
	}

	/// <summary>
	/// Builds the tiers from their own file (alliance_research_tier).
	/// </summary>
	public void BuildTierDB(object res)
	{
		Dictionary<string, AllianceTechTier> byId;
		parse.Parse<AllianceTechTier, string>(res as Hashtable, "ID", out byId, out tiers);
	}

	/// <summary>
	/// A tier's donation amounts and rewards by its internal id; null for an unknown one.
	/// </summary>
	public AllianceTechTier GetAllianceTechTier(int tierId)
	{
		AllianceTechTier tier = null;
		if (tiers != null)
		{
			tiers.TryGetValue(tierId, out tier);
		}
		return tier;
	}

	/// <summary>
	/// The next level of the same research; null at its top level.
	/// </summary>
	public AllianceTechInfo GetNextAllianceTechInfo(int internalId)
	{
		AllianceTechInfo info = GetItem(internalId);
		if (info == null)
		{
			return null;
		}
		foreach (AllianceTechInfo other in dicByUniqueId.Values)
		{
			if (other.ResearchType == info.ResearchType && other.Level == info.Level + 1)
			{
				return other;
			}
		}
		return null;
	}

	public bool IsMaxLevel(int internalId)
	{
		return GetNextAllianceTechInfo(internalId) == null;
	}

	/// <summary>
	/// The first level of each research in a tier (by tier index), in the tier's order.
	/// </summary>
	public List<AllianceTechInfo> GetTechTypeByTier(int tier)
	{
		List<AllianceTechInfo> list = new List<AllianceTechInfo>();
		foreach (AllianceTechInfo info in dicByUniqueId.Values)
		{
			if (info.TierIndex == tier && info.Level == 1)
			{
				list.Add(info);
			}
		}
		list.Sort((x, y) => x.Index.CompareTo(y.Index));
		return list;
	}

	/// <summary>
	/// A research's first level.
	/// </summary>
	public AllianceTechInfo GetMinTechInfoByType(string type)
	{
		AllianceTechInfo min = null;
		foreach (AllianceTechInfo info in dicByUniqueId.Values)
		{
			if (info.ResearchType == type && (min == null || info.Level < min.Level))
			{
				min = info;
			}
		}
		return min;
	}
}
