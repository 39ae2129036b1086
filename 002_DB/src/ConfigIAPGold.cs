/*
 * Builds the gold pack table, keyed on the lowercase "id" field rather than "ID", and lists its
 * packs by priority.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigIAPGold
{
	private Dictionary<string, IAPGoldInfo> datas;
	private Dictionary<int, IAPGoldInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<IAPGoldInfo, string>(res as Hashtable, "id", out datas, out dicByUniqueId);
	}

	/// <summary>
	/// The packs in store order.
	/// </summary>
	public List<IAPGoldInfo> GetDataList()
	{
		List<IAPGoldInfo> list = new List<IAPGoldInfo>(dicByUniqueId.Values);
		// Makes a new list on each call; List.Sort is unstable, so packs of equal priority have no
		// fixed order.
		list.Sort((x, y) => x.priority.CompareTo(y.priority));
		return list;
	}
}
