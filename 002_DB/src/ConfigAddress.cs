using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Tells which table an internal id belongs to, by the id ranges of the kinds of row: rewards,
/// costs and requirements mix items, benefits and buildings in one map.
/// </summary>
public class ConfigAddress
{
	public const string BENEFIT = "benefit";
	public const string BUILDING = "building";
	public const string ITEM = "item";

	private Dictionary<string, ConfigAddressInfo> datas;
	private Dictionary<int, ConfigAddressInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<ConfigAddressInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public bool IsBenefit(int internalId)
	{
		return IsKind(BENEFIT, internalId);
	}

	public bool IsBuilding(int internalId)
	{
		return IsKind(BUILDING, internalId);
	}

	public bool IsItem(int internalId)
	{
		return IsKind(ITEM, internalId);
	}

	private bool IsKind(string kind, int internalId)
	{
		ConfigAddressInfo range = null;
		if (datas == null || !datas.TryGetValue(kind, out range))
		{
			return false;
		}
		return range.Min <= internalId && internalId <= range.Max;
	}
}
