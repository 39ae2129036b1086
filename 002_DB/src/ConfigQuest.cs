using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The empire quest table (QuestInfo), by internal id.
/// </summary>
public class ConfigQuest
{
	private Dictionary<string, QuestInfo> datas;
	private Dictionary<int, QuestInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<QuestInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	/// <summary>
	/// Null for an id the table does not hold.
	/// </summary>
	public QuestInfo GetData(int internalId)
	{
		QuestInfo data = null;
		if (dicByUniqueId != null)
		{
			dicByUniqueId.TryGetValue(internalId, out data);
		}
		return data;
	}
}
