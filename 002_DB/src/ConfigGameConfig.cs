using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The game's tuning values (resource loads, limits, unlock levels…) by key: columns "id" and
/// "value".
/// </summary>
public class ConfigGameConfig
{
	private Dictionary<string, GameConfigInfo> datas = new Dictionary<string, GameConfigInfo>();

	public void BuildDB(object res)
	{
		datas.Clear();
		Hashtable table = res as Hashtable;
		ArrayList headers = table == null ? null : table["headers"] as ArrayList;
		if (headers == null)
		{
			D.error("The Config({0}) load error ; headers is not a hashtable or not exsit", GetType());
			return;
		}
		int idIndex = ConfigManager.GetIndex(headers, "id");
		int valueIndex = ConfigManager.GetIndex(headers, "value");
		foreach (DictionaryEntry entry in table)
		{
			int internalId;
			ArrayList row = entry.Value as ArrayList;
			if (row == null || !int.TryParse(entry.Key.ToString(), out internalId))
			{
				continue;
			}
			GameConfigInfo info = new GameConfigInfo(internalId, ConfigManager.GetString(row, idIndex), ConfigManager.GetString(row, valueIndex));
			// A repeated key keeps the first row.
			if (!datas.ContainsKey(info.ID))
			{
				datas.Add(info.ID, info);
			}
		}
	}

	/// <summary>
	/// Null for an unknown key.
	/// </summary>
	public GameConfigInfo GetData(string id)
	{
		GameConfigInfo info = null;
		datas.TryGetValue(id, out info);
		return info;
	}
}
