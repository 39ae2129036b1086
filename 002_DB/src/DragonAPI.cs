using System;
using System.Collections;

/// <summary>
/// Sends the player's dragon commands to the server. The new dragon state comes back in the reply's
/// DB data (user_dragon, dragon_skill), which DBManager merges before each callback runs.
/// </summary>
public class DragonAPI
{
	HubPort _rename;
	HubPort _upgradeSkill;
	HubPort _collectDragon;
	HubPort _claimLevelup;

	public DragonAPI()
	{
	}

	public void Initialize()
	{
		_rename = MessageHub.inst.GetPortByAction(PortType.DRAGON_RENAME);
		_upgradeSkill = MessageHub.inst.GetPortByAction(PortType.DRAGON_UPGRADE_SKILL);
		_collectDragon = MessageHub.inst.GetPortByAction(PortType.COLLECT_DRAGON);
		_claimLevelup = MessageHub.inst.GetPortByAction(PortType.DRAGON_CLAIM_LEVELUP);
	}

	public void RenameDragon(string name, Action<bool, object> callBack)
	{
		Hashtable postData = new Hashtable();
		postData.Add("name", name);
		_rename.SendRequest(postData, callBack);
	}

	public void UpgradeSkill(int skillId, Action<bool, object> callBack)
	{
		Hashtable postData = new Hashtable();
		postData.Add("skill_id", skillId);
		_upgradeSkill.SendRequest(postData, callBack);
	}

	/// <summary>
	/// The dragon hatches in the lair like troops in a barracks, so it is collected with the same
	/// city and building ids.
	/// </summary>
	public void CollectDragon(long cityId, long buildingId, Action<bool, object> callBack)
	{
		Hashtable postData = new Hashtable();
		postData.Add("city_id", cityId);
		postData.Add("building_id", buildingId);
		_collectDragon.SendRequest(postData, callBack);
	}

	/// <summary>
	/// Sent without blocking the screen: it only records the last level-up shown.
	/// </summary>
	public void ClaimDragonLevelup(int level)
	{
		Hashtable postData = new Hashtable();
		postData.Add("level", level);
		_claimLevelup.SendRequest(postData, null, false);
	}
}
