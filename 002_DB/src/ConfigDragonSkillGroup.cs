/*
 * Builds the dragon skill group table and resolves a group either by its own internal id or
 * through a skill's group_id.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigDragonSkillGroup
{
	private Dictionary<string, ConfigDragonSkillGroupInfo> datas;
	private Dictionary<int, ConfigDragonSkillGroupInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<ConfigDragonSkillGroupInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public ConfigDragonSkillGroupInfo GetDragonSkillGroupInfo(int internalId)
	{
		ConfigDragonSkillGroupInfo data = null;
		if (dicByUniqueId != null)
		{
			dicByUniqueId.TryGetValue(internalId, out data);
		}
		return data;
	}

	/// <summary>
	/// The group that a skill (by its internal id) belongs to; null for an unknown skill.
	/// </summary>
	public ConfigDragonSkillGroupInfo GetDragonSkillGroupBySkillId(int skillId)
	{
		// Goes through the ConfigManager singleton, so the dragon_skill_main table must be loaded
		// too; a skill whose group_id matches no row also gives null.
		ConfigDragonSkillMainInfo skill = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo(skillId);
		return skill == null ? null : GetDragonSkillGroupInfo(skill.group_id);
	}
}
