/*
 * Builds the alliance level table and reads a row either by internal id or by the level it
 * describes.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigAlliance_Level
{
	private Dictionary<string, Alliance_LevelInfo> datas;
	private Dictionary<int, Alliance_LevelInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<Alliance_LevelInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public Alliance_LevelInfo GetData(int internalId)
	{
		Alliance_LevelInfo data = null;
		if (dicByUniqueId != null)
		{
			dicByUniqueId.TryGetValue(internalId, out data);
		}
		return data;
	}

	/// <summary>
	/// A level's row; null for a level the table lacks.
	/// </summary>
	public Alliance_LevelInfo GetDataByLevel(int level)
	{
		// Runs a linear scan on every call; if two rows share a level, the first one the
		// dictionary enumerates wins. BuildDB must run first.
		foreach (Alliance_LevelInfo info in dicByUniqueId.Values)
		{
			if (info.Alliance_Level == level)
			{
				return info;
			}
		}
		return null;
	}
}
