using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The hero's equipment table (config file "hero_equips"), looked up by the row's string id.
/// </summary>
public class ConfigHero_Equipment
{
	private Dictionary<string, Hero_EquipmentData> datas = new Dictionary<string, Hero_EquipmentData>();
	private Dictionary<int, Hero_EquipmentData> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<Hero_EquipmentData, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	/// <summary>
	/// The row of that id; null for an id the table lacks (or before the table is loaded).
	/// </summary>
	public Hero_EquipmentData GetData(string id)
	{
		Hero_EquipmentData data = null;
		datas.TryGetValue(id, out data);
		return data;
	}
}
