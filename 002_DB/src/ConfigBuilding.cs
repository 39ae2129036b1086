using System.Collections;
using System.Collections.Generic;

public class ConfigBuilding
{
	private Dictionary<string, BuildingInfo> datas;
	private Dictionary<int, BuildingInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<BuildingInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public BuildingInfo GetData(int internalId)
	{
		BuildingInfo data = null;
		if (dicByUniqueId != null)
		{
			dicByUniqueId.TryGetValue(internalId, out data);
		}
		return data;
	}

	public BuildingInfo GetData(string id)
	{
		BuildingInfo data = null;
		if (datas != null && id != null)
		{
			datas.TryGetValue(id, out data);
		}
		return data;
	}

	/// <summary>
	/// A kind's row at a level, by the id "type_level"; null past its last level.
	/// </summary>
	public BuildingInfo GetData(string type, int level)
	{
		return GetData(type + "_" + level);
	}
}
