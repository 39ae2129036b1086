/*
 * Parses the tech level config table through BuildDB, then serves single rows by string id through
 * the indexer and all rows through Values.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The research levels, by id ("tech_march_speed_2"…); Values lists them all.
/// </summary>
public class ConfigTechLevels
{
	private Dictionary<string, TechLevelData> datas;
	private Dictionary<int, TechLevelData> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<TechLevelData, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public IEnumerable<TechLevelData> Values
	{
		get
		{
			// Hands out the dictionary's live value collection, not a copy, so BuildDB must have
			// run first.
			return dicByUniqueId.Values;
		}
	}

	public TechLevelData this[string id]
	{
		get
		{
			TechLevelData data = null;
			// An unknown id gives null, but a null id makes the dictionary throw
			// ArgumentNullException.
			datas.TryGetValue(id, out data);
			return data;
		}
	}
}
