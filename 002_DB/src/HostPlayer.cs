/*
 * Presents the local player's gold, power and VIP figures by reading them from
 * PlayerData.inst.userData, and turns three game-config values into a VIP-point login bonus. Init
 * takes the "user" table of the first load and sets the uid and, when present, the name.
 */
using System;
using DB;
using Datas;

public class HostPlayer : PlayerInfo
{
	public HostPlayer()
	{}
	
	public void SetUid(long inUid)
	{
		uid = inUid;
	}
	
	public int Currency {
		get { return (int)(PlayerData.inst.userData.currency.gold); }
	}
	public int Power {
		get { return (int)PlayerData.inst.userData.power; }
	}
	public int VIPPoints {
		get { return (int)PlayerData.inst.userData.vipPoint; }
	}
	
	public int VIPLevel {
		get {
			// VIPInfoForPoints maps the point total to a level record; when none matches, the
			// level is reported as 0.
			VIP_Level_Info level = ConfigManager.inst.DB_VIP_Level.VIPInfoForPoints(VIPPoints);
			return level == null ? 0 : level.Level;
		}
	}
	
	public bool VIPActive {
		get { return PlayerData.inst.userData.vipJobId != 0; }
	}

	public long VipJobId{
		get{ return PlayerData.inst.userData.vipJobId;}
	}
	
	public int ConsecutiveLoginDays { get; set; }

	public int NextLoginBonus {
		get {
			int baseBonus = (int)ConfigManager.inst.DB_GameConfig.GetData("vip_base_point_reward").Value;
			int incBonus = (int)ConfigManager.inst.DB_GameConfig.GetData("vip_incremental_point_reward").Value;
			int maxBonus = (int)ConfigManager.inst.DB_GameConfig.GetData("vip_point_reward_max").Value;
			// With sample config values base 10, increment 5 and cap 50, three consecutive days
			// give min(50, 10 + 3 * 5) = 25; LoginBonus below uses days - 1 and gives 20 for the
			// same day count.
			return  Math.Min(maxBonus, baseBonus + (ConsecutiveLoginDays) * incBonus);
		}
	} 
	
	public int LoginBonus {
		get {
			int baseBonus = (int)ConfigManager.inst.DB_GameConfig.GetData("vip_base_point_reward").Value;
			int incBonus = (int)ConfigManager.inst.DB_GameConfig.GetData("vip_incremental_point_reward").Value;
			int maxBonus = (int)ConfigManager.inst.DB_GameConfig.GetData("vip_point_reward_max").Value;
			return Math.Min(maxBonus, baseBonus + (ConsecutiveLoginDays - 1) * incBonus);
		}
	} 
	
	/// <summary>
	/// The "user" part of the player's first load: who the host player is.
	/// </summary>
	public void Init(object res)
	{
		System.Collections.Hashtable data = res as System.Collections.Hashtable;
		if (data == null)
		{
			return;
		}
		// A missing "uid" entry or a non-numeric value throws here, while a missing "name" keeps
		// the previous userName.
		SetUid(long.Parse(data["uid"].ToString()));
		if (data["name"] != null)
		{
			userName = data["name"].ToString();
		}
	}
}
