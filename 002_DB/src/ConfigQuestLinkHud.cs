/*
 * Parses the quest link HUD config table through BuildDB and returns a row by internal integer id,
 * or null before parsing or for an id with no row.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigQuestLinkHud
{
	private Dictionary<string, QuestLinkHudInfo> datas;
	private Dictionary<int, QuestLinkHudInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<QuestLinkHudInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public QuestLinkHudInfo GetQuestLinkHudInfo(int internalId)
	{
		QuestLinkHudInfo data = null;
		if (dicByUniqueId != null)
		{
			dicByUniqueId.TryGetValue(internalId, out data);
		}
		return data;
	}
}
