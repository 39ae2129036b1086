/*
 * Parses the tile statistics config table through BuildDB and returns rows by string id, with null
 * before parsing, for a null id or for an unknown one.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigTile_Statistics
{
	private Dictionary<string, Tile_StatisticsInfo> datas;
	private Dictionary<int, Tile_StatisticsInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<Tile_StatisticsInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public Tile_StatisticsInfo GetData(string id)
	{
		Tile_StatisticsInfo data = null;
		if (datas != null && id != null)
		{
			datas.TryGetValue(id, out data);
		}
		return data;
	}
}
