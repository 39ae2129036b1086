using System.Collections;
using System.Collections.Generic;

public class ConfigAllianceQuest
{
	private Dictionary<string, AllianceQuestInfo> datas;
	private Dictionary<int, AllianceQuestInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<AllianceQuestInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	/// <summary>
	/// Adds a made-up quest under this internal id for trying the quest list without a server;
	/// an id already present is kept.
	/// </summary>
	public void CreateFakeData(int internalId)
	{
		if (dicByUniqueId == null)
		{
			dicByUniqueId = new Dictionary<int, AllianceQuestInfo>();
			datas = new Dictionary<string, AllianceQuestInfo>();
		}
		if (dicByUniqueId.ContainsKey(internalId))
		{
			return;
		}
		AllianceQuestInfo info = new AllianceQuestInfo();
		info.internalId = internalId;
		info.ID = "fake_alliance_quest_" + internalId;
		dicByUniqueId.Add(internalId, info);
		datas[info.ID] = info;
	}
}
