using System.Collections;
using System.Collections.Generic;

public class ConfigAllianceTech
{
	private Dictionary<string, AllianceTechInfo> datas;
	private Dictionary<int, AllianceTechInfo> dicByUniqueId;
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
	/// Highest tier in the table.
	/// </summary>
	public int maxTier
	{
		get
		{
			int max = 0;
			foreach (AllianceTechInfo info in dicByUniqueId.Values)
			{
				max = System.Math.Max(max, info.TierId);
			}
			return max;
		}
	}

	/// <summary>
	/// The tier of this research level, or 0 when the id is unknown.
	/// </summary>
	public int GetAllianceTechTier(int internalId)
	{
		AllianceTechInfo info = GetItem(internalId);
		return info == null ? 0 : info.TierId;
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
			if (other.Type == info.Type && other.Level == info.Level + 1)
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
	/// The first level of each research in a tier, in tier order.
	/// </summary>
	public List<AllianceTechInfo> GetTechTypeByTier(int tier)
	{
		List<AllianceTechInfo> list = new List<AllianceTechInfo>();
		foreach (AllianceTechInfo info in dicByUniqueId.Values)
		{
			if (info.TierId == tier && info.Level == 1)
			{
				list.Add(info);
			}
		}
		list.Sort((x, y) => x.TierIndex.CompareTo(y.TierIndex));
		return list;
	}

	/// <summary>
	/// A research's first level.
	/// </summary>
	public AllianceTechInfo GetMinTechInfoByType(int type)
	{
		AllianceTechInfo min = null;
		foreach (AllianceTechInfo info in dicByUniqueId.Values)
		{
			if (info.Type == type && (min == null || info.Level < min.Level))
			{
				min = info;
			}
		}
		return min;
	}
}
