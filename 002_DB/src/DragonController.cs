using System;
using System.Collections.Generic;
using DB;

/// <summary>
/// The player's dragon: its commands go through DragonAPI, and its skills are read from the learned
/// skills in DBManager.inst.DB_DragonSkill and the skill config. Callbacks run only when the server
/// accepts a command.
/// </summary>
public class DragonController
{
	private DragonAPI _api;

	public DragonController(DragonAPI api)
	{
		_api = api;
	}

	public void Init()
	{
		_api.Initialize();
	}

	public void RenameDragon(string name, Action<object> callBack)
	{
		_api.RenameDragon(name, (ret, data) =>
		{
			if (ret && callBack != null)
			{
				callBack(data);
			}
		});
	}

	public void UpgradeSkill(int skillId, Action<object> callBack)
	{
		_api.UpgradeSkill(skillId, (ret, data) =>
		{
			if (ret && callBack != null)
			{
				callBack(data);
			}
		});
	}

	public void CollectDragon(long buildingId, Action<object> callBack)
	{
		_api.CollectDragon(PlayerData.inst.cityId, buildingId, (ret, data) =>
		{
			if (ret && callBack != null)
			{
				callBack(data);
			}
		});
	}

	public void ClaimDragonLevelup(int level)
	{
		_api.ClaimDragonLevelup(level);
	}

	/// <summary>
	/// The highest level the player has learned in the group, or null when none is learned.
	/// </summary>
	public ConfigDragonSkillMainInfo GetLearnedTopLevelSkillOfGroup(int groupId)
	{
		return ConfigManager.inst.DB_ConfigDragonSkillMain.GetCurrentMaxLevSkillByGrounpId(groupId);
	}

	/// <summary>
	/// 0 when no level of the group is learned.
	/// </summary>
	public int GetTopLevelofGroup(int groupId)
	{
		ConfigDragonSkillMainInfo top = GetLearnedTopLevelSkillOfGroup(groupId);
		return top != null ? top.level : 0;
	}

	/// <summary>
	/// The group's highest configured level.
	/// </summary>
	public int GetTotalLevelofGroup(int groupId)
	{
		int total = 0;
		foreach (int level in ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfosofGroup(groupId).Keys)
		{
			if (level > total)
			{
				total = level;
			}
		}
		return total;
	}

	/// <summary>
	/// A skill bar is full when every slot that the dragon's level unlocks holds a skill (id 0 is an
	/// empty slot).
	/// </summary>
	public bool IsFull(string usability)
	{
		DragonData dragon = PlayerData.inst.dragonData;
		DragonInfo info = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoByLevel(dragon.Level);
		int unlocked = info != null ? info.skill_slot : 0;
		int equipped = 0;
		List<int> skillBar = dragon.Skills.GetSkillBar(usability);
		if (skillBar != null)
		{
			for (int i = 0; i < skillBar.Count; i++)
			{
				if (skillBar[i] != DragonData.INVALID_SKILL_ID)
				{
					equipped++;
				}
			}
		}
		return equipped >= unlocked;
	}
}
