using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DB
{
	/// <summary>
	/// One march on the kingdom map. "type" and "state" arrive as the names of MarchType and
	/// MarchState (e.g. "city_attack", "marching") or as their numbers; locations as tables of k, x
	/// and y; troops as a table of unit id to count.
	/// </summary>
	public class MarchData : BaseData
	{
		public struct Params
		{
			public const string KEY = "march";
			public const string MARCH_ID = "march_id";
			public const string OWNER_UID = "uid";
			public const string OWNER_CITY_ID = "city_id";
			public const string OWNER_ALLIANCE_ID = "alliance_id";
			public const string OWNER_LOCATION = "start_location";
			public const string TARGET_UID = "opp_uid";
			public const string TARGET_CITY_ID = "opp_city_id";
			public const string TARGET_ALLIANCE_ID = "opp_alliance_id";
			public const string TARGET_LOCATION = "target_location";
			public const string TYPE = "type";
			public const string STATE = "state";
			public const string TIME_START = "time_start";
			public const string TIME_END = "time_end";
			public const string JOB_ID = "job_id";
			public const string RALLY_ID = "rally_id";
			public const string TROOPS = "troops";
			public const string DRAGON_ID = "dragon_id";
			public const string DRAGON_LEVEL = "dragon_level";
			public const string DRAGON_TENDENCY = "dragon_tendency";
			public const string LEGENDS = "legends";
			public const string RESOURCES = "resources";
			public const string BATTLE_LOG = "battle_log";
		}

		public enum MarchType
		{
			none = 0,
			attack,
			city_attack,
			encamp,
			encamp_attack,
			gather,
			gather_attack,
			fortress_attack,
			fortress_reinforce,
			reinforce,
			scout,
			trade,
			rally,
			rally_attack,
			gve_rally,
			gve_rally_attack,
			monster_attack,
			wonder_attack,
		}

		/// <summary>
		/// Bit flags, so callers can test several states with one mask.
		/// </summary>
		public enum MarchState
		{
			invalid = 0,
			marching = 1 << 0,
			going = 1 << 1,
			returning = 1 << 2,
			force_return = 1 << 3,
			scouting = 1 << 4,
			scoutReturning = 1 << 5,
			rallying = 1 << 6,
			rally_attacking = 1 << 7,
			reinforcing = 1 << 8,
			encamping = 1 << 9,
			camp = 1 << 10,
			gathering = 1 << 11,
			gathered = 1 << 12,
			demolishing_fortress = 1 << 13,
			staying = 1 << 14,
			stayed = 1 << 15,
			waiting = 1 << 16,
			finalizing = 1 << 17,
			done = 1 << 18,
			success = 1 << 19,
			failed = 1 << 20,
		}

		/// <summary>
		/// The dragon riding with the march; isDragonIn is false when none does.
		/// </summary>
		public class DragonInfo
		{
			public bool isDragonIn;
			public int level;
			public DragonData.Tendency tendency;
		}

		/// <summary>
		/// Resources the march carries, by resource name.
		/// </summary>
		public class ResourcesInfo
		{
			public Dictionary<string, int> resources;

			public bool Decode(object orgData)
			{
				Hashtable data = orgData as Hashtable;
				if (data == null)
					return false;
				resources = new Dictionary<string, int>();
				foreach (DictionaryEntry entry in data)
				{
					int amount = 0;
					if (entry.Value != null && int.TryParse(entry.Value.ToString(), out amount))
						resources[entry.Key.ToString()] = amount;
				}
				return true;
			}
		}

		public long marchId;
		public long ownerUid;
		public long ownerCityId;
		public long ownerAllianceId;
		public Coordinate ownerLocation;
		public long targetUid;
		public long targetCityId;
		public long targetAllianceId;
		public Coordinate targetLocation;
		public MarchType type;
		public MarchState state;
		public int startTime;
		public int endTime;
		public TimeDurationInfo timeDuration;
		public long jobId;
		public long rallyId;
		public long dragonId;
		public DragonInfo dragon = new DragonInfo();
		public TroopsInfo troopsInfo = new TroopsInfo();
		public ResourcesInfo resourcesInfo = new ResourcesInfo();
		public ArrayList legends;
		public Hashtable battleLog;

		public bool withDragon
		{
			get { return dragon.isDragonIn; }
		}

		public bool isDragonIn
		{
			get { return dragon.isDragonIn; }
		}

		/// <summary>
		/// On the way to the target.
		/// </summary>
		public bool IsExpedition
		{
			get { return (state & (MarchState.marching | MarchState.going)) != 0; }
		}

		public bool IsReturn
		{
			get { return (state & (MarchState.returning | MarchState.scoutReturning | MarchState.force_return)) != 0; }
		}

		/// <summary>
		/// An attack on its way to the target.
		/// </summary>
		public bool IsAttack
		{
			get { return isNormalAttack && IsExpedition; }
		}

		/// <summary>
		/// Setting up a camp or holding one.
		/// </summary>
		public bool IsEncamp
		{
			get { return (state & (MarchState.encamping | MarchState.camp)) != 0; }
		}

		/// <summary>
		/// The owner's name from the user table; empty while the owner is not loaded.
		/// </summary>
		public string ownerUserName
		{
			get
			{
				UserData owner = DBManager.inst.DB_User.Get(ownerUid);
				return owner != null ? owner.userName : string.Empty;
			}
		}

		/// <summary>
		/// Heading home the march leaves the target for its owner's city.
		/// </summary>
		public Coordinate endLocation
		{
			get { return IsReturn ? ownerLocation : targetLocation; }
		}

		public Coordinate startLocation
		{
			get { return IsReturn ? targetLocation : ownerLocation; }
		}

		public Vector3 startPosition
		{
			get { return PVPMapData.ConvertTileKXYToWorldPosition(startLocation); }
		}

		public Vector3 endPosition
		{
			get { return PVPMapData.ConvertTileKXYToWorldPosition(endLocation); }
		}

		public bool isNormalAttack
		{
			get { return IsNormalAttack(type); }
		}

		/// <summary>
		/// A fortress attack or a rally attack aimed at a fortress.
		/// </summary>
		public bool IsAttackFortress
		{
			get
			{
				return (type == MarchType.fortress_attack || type == MarchType.rally_attack)
					&& DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(targetLocation) != null;
			}
		}

		/// <summary>
		/// The fortress at the target belongs to an alliance other than the march owner's.
		/// </summary>
		public bool IsCanAttackFortress
		{
			get
			{
				AllianceFortressData fortress = DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(targetLocation);
				return IsAttackFortress && fortress != null && fortress.allianceId != ownerAllianceId;
			}
		}

		/// <summary>
		/// The march sits in the fortress at its target.
		/// </summary>
		public bool IsInFortress
		{
			get
			{
				MarchState inFortress = MarchState.reinforcing | MarchState.staying | MarchState.stayed | MarchState.demolishing_fortress;
				return (state & inFortress) != 0 && DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(targetLocation) != null;
			}
		}

		/// <summary>
		/// The state as the time bar names it.
		/// </summary>
		public string loc_marchState
		{
			get
			{
				string key;
				switch (state)
				{
					case MarchState.returning:
					case MarchState.scoutReturning:
					case MarchState.force_return:
						key = "time_bar_uppercase_returning";
						break;
					case MarchState.encamping:
					case MarchState.camp:
						key = "time_bar_uppercase_encamping";
						break;
					case MarchState.gathering:
						key = "time_bar_uppercase_gathering";
						break;
					case MarchState.reinforcing:
						key = "time_bar_uppercase_reinforcing";
						break;
					case MarchState.rallying:
						key = "time_bar_uppercase_rally";
						break;
					case MarchState.demolishing_fortress:
						key = "time_bar_uppercase_demolishing";
						break;
					default:
						return state.ToString();
				}
				return I2.Loc.ScriptLocalization.Get(key, false);
			}
		}

		public static bool IsNormalAttack(MarchType type)
		{
			return type == MarchType.attack || type == MarchType.city_attack || type == MarchType.encamp_attack
				|| type == MarchType.gather_attack || type == MarchType.fortress_attack;
		}

		/// <summary>
		/// What the march's troops can carry.
		/// </summary>
		public int CalculateTroopLoad()
		{
			int load = 0;
			foreach (PVE.Unit unit in troopsInfo.troops.Values)
				load += unit.GatherCapacity();
			return load;
		}

		/// <summary>
		/// Seconds a scout takes between two tiles.
		/// </summary>
		public static int CalcScoutTime(Coordinate from, Coordinate to)
		{
			return CalcTravelTime(from, to, "scout_speed");
		}

		/// <summary>
		/// Seconds a resource trade (sent to an ally) takes between two tiles.
		/// </summary>
		public static int CalcTradeTime(Coordinate from, Coordinate to)
		{
			return CalcTravelTime(from, to, "trade_speed");
		}

		/// <summary>
		/// The straight tile distance, cut to whole tiles, over the speed that the game setting
		/// names (tiles a second) raised by the march speed benefits; 0 without a speed.
		/// </summary>
		static int CalcTravelTime(Coordinate from, Coordinate to, string speedKey)
		{
			int deltX = to.X - from.X;
			int deltY = to.Y - from.Y;
			int distance = (int)Mathf.Sqrt(deltX * deltX + deltY * deltY);
			GameConfigInfo setting = ConfigManager.inst.DB_GameConfig.GetData(speedKey);
			float speed = setting == null ? 0 : ConfigManager.inst.DB_BenefitCalc.GetFinalData((float)setting.Value, ConfigBenefitCalc.UNIT_SPEED_CALC_KEY);
			return speed > 0 ? (int)(distance / speed) : 0;
		}

		public bool Decode(object orgData, long updateTime)
		{
			Hashtable data;
			if (!CheckAndParseOrgData(orgData, out data) || !CheckAndResetUpdateTime(updateTime))
				return false;
			bool ret = false;
			ret |= DatabaseTools.UpdateData(data, Params.MARCH_ID, ref marchId);
			ret |= DatabaseTools.UpdateData(data, Params.OWNER_UID, ref ownerUid);
			ret |= DatabaseTools.UpdateData(data, Params.OWNER_CITY_ID, ref ownerCityId);
			ret |= DatabaseTools.UpdateData(data, Params.OWNER_ALLIANCE_ID, ref ownerAllianceId);
			ret |= ownerLocation.Decode(data[Params.OWNER_LOCATION]);
			ret |= DatabaseTools.UpdateData(data, Params.TARGET_UID, ref targetUid);
			ret |= DatabaseTools.UpdateData(data, Params.TARGET_CITY_ID, ref targetCityId);
			ret |= DatabaseTools.UpdateData(data, Params.TARGET_ALLIANCE_ID, ref targetAllianceId);
			ret |= targetLocation.Decode(data[Params.TARGET_LOCATION]);
			ret |= DecodeEnum(data[Params.TYPE], ref type);
			ret |= DecodeEnum(data[Params.STATE], ref state);
			ret |= timeDuration.Decode(data[Params.TIME_START], data[Params.TIME_END]);
			startTime = timeDuration.startTime;
			endTime = timeDuration.endTime;
			ret |= DatabaseTools.UpdateData(data, Params.JOB_ID, ref jobId);
			ret |= DatabaseTools.UpdateData(data, Params.RALLY_ID, ref rallyId);
			ret |= DatabaseTools.UpdateData(data, Params.DRAGON_ID, ref dragonId);
			dragon.isDragonIn = dragonId != 0;
			ret |= DatabaseTools.UpdateData(data, Params.DRAGON_LEVEL, ref dragon.level);
			int tendency = (int)dragon.tendency;
			ret |= DatabaseTools.UpdateData(data, Params.DRAGON_TENDENCY, ref tendency);
			dragon.tendency = (DragonData.Tendency)tendency;
			ret |= troopsInfo.Decode(data[Params.TROOPS]);
			ret |= resourcesInfo.Decode(data[Params.RESOURCES]);
			ret |= DatabaseTools.UpdateData(data, Params.LEGENDS, ref legends);
			ret |= DatabaseTools.UpdateData(data, Params.BATTLE_LOG, ref battleLog);
			return ret;
		}

		public static long GetMarchId(object orgData)
		{
			Hashtable data;
			long id = 0;
			if (CheckAndParseOrgData(orgData, out data))
				DatabaseTools.UpdateData(data, Params.MARCH_ID, ref id);
			return id;
		}

		/// <summary>
		/// Takes an enum name or number; anything else keeps the value.
		/// </summary>
		static bool DecodeEnum<T>(object orgValue, ref T value) where T : struct
		{
			if (orgValue == null)
				return false;
			T parsed;
			if (!Enum.TryParse<T>(orgValue.ToString(), true, out parsed) || parsed.Equals(value))
				return false;
			value = parsed;
			return true;
		}
	}
}
