/*
 * Keeps a static list of incoming marches and rallies for the watchtower display, fed by march and
 * rally database events. Init subscribes to those events and seeds the list from the current
 * targets. Deinit unsubscribes while the engine is still running. Entries leave when their march
 * or rally is removed or turns removable, and Update sweeps out marches whose data has become
 * removable. Listeners hear onAdded and onRemoved for each entry and onUpdate after every march
 * change, while IgnorMap marks entries that GetPriorityEntity passes over.
 */
using System;
using System.Collections.Generic;

public static class WatchtowerUtilities
{
	public const string SCREEN_EFFECT_PATH = "Prefab/VFX/flash_red";
	public const string RED_SMOKE_PATH = "Prefab/VFX/fx_red_smoke";
	public const string BLUE_SMOKE_PATH = "Prefab/VFX/fx_blue_smoke";
	public const string GREEN_SMOKE_PATH = "Prefab/VFX/fx_green_smoke";

	/// <summary>
	/// Scout, attack and rally share the same hex value, so they show in one colour.
	/// </summary>
	public static UnityEngine.Color TRADE_COLOR = Utils.GetColorFromHex(0x00ff00);
	public static UnityEngine.Color REINFORCE_COLOR = Utils.GetColorFromHex(0x0000f9);
	public static UnityEngine.Color SCOUT_COLOR = Utils.GetColorFromHex(0xff0000);
	public static UnityEngine.Color ATTACK_COLOR = Utils.GetColorFromHex(0xff0000);
	public static UnityEngine.Color RALLY_COLOR = Utils.GetColorFromHex(0xff0000);
	public static UnityEngine.Color UNKNOWN_COLOR = Utils.GetColorFromHex(0x800080);

	public static string ATTACK_ICON_NAME = "icon_Watchtower_attack";
	public static string REINFORCE_ICON_NAME = "icon_Watchtower_reinforcing";
	public static string TRADE_ICON_NAME = "icon_Watchtower_trade";

	// Watchtower levels that unlock what the march list shows: target and kind, then timing, then
	// troop levels.
	public const int Level_0 = 0;
	public const int Level_3 = 3;
	public const int Level_21 = 21;

	/// <summary>
	/// Holds both kinds of entity. The removal loops compare m_Type before m_Id, so a march and a
	/// rally with equal ids do not clash.
	/// </summary>
	public static List<WatchEntity> Entities = new List<WatchEntity>();
	/// <summary>
	/// Set once when an entity is added. True means GetPriorityEntity should skip it.
	/// </summary>
	public static Dictionary<WatchEntity, bool> IgnorMap = new Dictionary<WatchEntity, bool>();
	public static event System.Action<WatchEntity> onAdded;
	public static event System.Action<WatchEntity> onRemoved;
	public static event System.Action onUpdate;

	public static void Init()
	{
		DB.DBManager.inst.DB_March.onTargetDataCreate += OnMarchAdded;
		DB.DBManager.inst.DB_March.onTargetDataRemove += OnMarchRemoved;
		DB.DBManager.inst.DB_March.onTargetDataChanged += OnMarchChanged;

		DB.DBManager.inst.DB_Rally.onRallyTargetDataCreated += OnRallyAdded;
		DB.DBManager.inst.DB_Rally.onRallyTargetDataRemove += OnRallyRemoved;
		DB.DBManager.inst.DB_Rally.onRallyTargetDataChanged += OnRallyChanged;
		// Seeding runs after subscribing, so any target created from here on arrives through the
		// event handlers.
		Initialize();
	}

	public static void Update()
	{
		// Indices are gathered in ascending order and removed from the highest down, so each
		// RemoveAt leaves the lower indices pointing at their entities. With marks at 1 and 3,
		// index 3 goes first, then 1.
		List<int> removalList = new List<int>();

		for (int i = 0; i < Entities.Count; i++)
		{
			WatchEntity entity = Entities[i];
			if (entity.m_Type == WatchType.March)
			{
				DB.MarchData marchData = DB.DBManager.inst.DB_March.Get(entity.m_Id);
				if (CanBeRemoved(marchData))
				{
					removalList.Add(i);
				}
			}
		}

		for (int i = removalList.Count - 1; i >= 0; i--)
		{
			int listIndex = removalList[i];
			WatchEntity entity = Entities[listIndex];
			Entities.RemoveAt(listIndex);
			if (onRemoved != null)
			{
				onRemoved(entity);
			}
		}
	}

	public static void Deinit()
	{
		if (GameEngine.IsAvailable && !GameEngine.IsShuttingDown)
		{
			DB.DBManager.inst.DB_March.onTargetDataCreate -= OnMarchAdded;
			DB.DBManager.inst.DB_March.onTargetDataRemove -= OnMarchRemoved;
			DB.DBManager.inst.DB_March.onTargetDataChanged -= OnMarchChanged;

			DB.DBManager.inst.DB_Rally.onRallyTargetDataCreated -= OnRallyAdded;
			DB.DBManager.inst.DB_Rally.onRallyTargetDataRemove -= OnRallyRemoved;
			DB.DBManager.inst.DB_Rally.onRallyTargetDataChanged -= OnRallyChanged;
		}
	}

	private static void Initialize()
	{
		// Only targets that pass the same CanBeRemoved checks as Update are added here. Live
		// create events reach OnMarchAdded without this filter.
		List<long> attackingTargets = DB.DBManager.inst.DB_March.marchTarget;
		int count = attackingTargets.Count;
		for (int i = 0; i < count; i++)
		{
			long target = attackingTargets[i];
			DB.MarchData marchData = DB.DBManager.inst.DB_March.Get(target);
			if (!CanBeRemoved(marchData))
			{
				OnMarchAdded(target);
			}
		}

		List<long> attackingRallyTargets = DB.DBManager.inst.DB_Rally.targetList;
		int countRally = attackingRallyTargets.Count;
		for (int i = 0; i < countRally; i++)
		{
			long target = attackingRallyTargets[i];
			DB.RallyData rallyData = DB.DBManager.inst.DB_Rally.Get(target);
			if (!CanBeRemoved(rallyData))
			{
				OnRallyAdded(target);
			}
		}
	}

	public static int GetWatchtowerLevel()
	{
		return CityManager.inst.GetHighestBuildingLevelFor("watchtower");
	}

	public static bool IsAlive()
	{
		return Entities.Count > 0;
	}

	private static void OnMarchAdded(long marchId)
	{
		DB.MarchData marchData = DB.DBManager.inst.DB_March.Get(marchId);

		// A march is taken when it targets this player, or when it is rallying and the watchtower
		// is level 5 or higher.
		if (marchData.targetUid == PlayerData.inst.uid || (marchData.state == DB.MarchData.MarchState.rallying && GetWatchtowerLevel() >= 5))
		{
			WatchEntity watchEntity = new WatchEntity(WatchType.March, marchId);
			// An entity that is already listed, or already has an IgnorMap entry, is refused with
			// a warning instead of being listed twice.
			if (!Entities.Contains(watchEntity) && !IgnorMap.ContainsKey(watchEntity))
			{
				Entities.Add(watchEntity);
				// Rally, reinforce, trade and fortress reinforce marches stay in the list but are
				// flagged, so GetPriorityEntity passes over them.
				if (marchData.type == DB.MarchData.MarchType.rally || marchData.type == DB.MarchData.MarchType.reinforce || marchData.type == DB.MarchData.MarchType.trade || marchData.type == DB.MarchData.MarchType.fortress_reinforce)
				{
					IgnorMap.Add(watchEntity, true);
				}
				else
				{
					IgnorMap.Add(watchEntity, false);
				}

				if (onAdded != null)
				{
					onAdded(watchEntity);
				}
			}
			else
			{
				D.warn("[WatchtowerUtilites]OnMarchAdded: duplicated entity found.");
			}
		}
	}

	private static void OnMarchChanged(long marchId)
	{
		DB.MarchData marchData = DB.DBManager.inst.DB_March.Get(marchId);
		if (CanBeRemoved(marchData))
		{
			OnMarchRemoved(marchId);
		}

		// onUpdate fires after every march change, whether or not the march was removed.
		if (onUpdate != null)
		{
			onUpdate();
		}
	}

	private static void OnMarchRemoved(long marchId)
	{
		int count = Entities.Count;
		// Only the first march entry with this id is removed. The break ends the loop right after
		// RemoveAt, before the shortened list is indexed with the old count.
		for (int i = 0; i < count; i++)
		{
			WatchEntity entity = Entities[i];
			if (entity.m_Type == WatchType.March)
			{
				if (entity.m_Id == marchId)
				{
					Entities.RemoveAt(i);
					if (onRemoved != null)
					{
						onRemoved(entity);
					}
					break;
				}
			}
		}
	}

	// March
	private static bool CanBeRemoved(DB.MarchData marchData)
	{
		// Returns true at the first rule a march breaks, and false only when it passes them all.
		// To pass, it must be present, not a rally type, marching or rally attacking, and aimed at
		// this player by someone else. For the listed types it must also be headed for the
		// player's own city location. E.g. a scout march from another player, marching at this
		// player, returns false.
		if (marchData == null)
		{
			return true;
		}

		if (marchData.type == DB.MarchData.MarchType.gve_rally ||
			marchData.type == DB.MarchData.MarchType.rally)
		{
			return true;
		}

		if (marchData.state != DB.MarchData.MarchState.marching && marchData.state != DB.MarchData.MarchState.rally_attacking)
		{
			return true;
		}

		if (marchData.targetUid != PlayerData.inst.uid)
		{
			return true;
		}

		if (marchData.ownerUid == PlayerData.inst.uid)
		{
			return true;
		}

		if (marchData.type == DB.MarchData.MarchType.city_attack && !marchData.targetLocation.Equals(PlayerData.inst.playerCityData.cityLocation))
		{
			return true;
		}

		if (marchData.type == DB.MarchData.MarchType.rally && !marchData.targetLocation.Equals(PlayerData.inst.playerCityData.cityLocation))
		{
			return true;
		}

		if (marchData.type == DB.MarchData.MarchType.reinforce && !marchData.targetLocation.Equals(PlayerData.inst.playerCityData.cityLocation))
		{
			return true;
		}

		if (marchData.type == DB.MarchData.MarchType.trade && !marchData.targetLocation.Equals(PlayerData.inst.playerCityData.cityLocation))
		{
			return true;
		}

		if (marchData.type == DB.MarchData.MarchType.rally_attack && !marchData.targetLocation.Equals(PlayerData.inst.playerCityData.cityLocation))
		{
			return true;
		}

		return false;
	}

	public static WatchEntity GetPriorityEntity()
	{
		// Sort uses WatchEntity's default ordering. The first entry not flagged in IgnorMap wins,
		// and if all are flagged the first sorted entry is returned.
		Entities.Sort();
		for (int i = 0; i < Entities.Count; i++)
		{
			if (IgnorMap[Entities[i]])
			{
				continue;
			}
			return Entities[i];
		}
		return Entities[0];
	}

	public static int GetEntityPriority(WatchEntity entity)
	{
		// Rallies rank 0, marches 1 and any other type -1.
		if (entity.m_Type == WatchType.Rally)
		{
			return 0;
		}
		else if (entity.m_Type == WatchType.March)
		{
			return 1;
		}
		else
		{
			return -1;
		}
	}

	public static int GetMarchPriority(DB.MarchData marchData)
	{
		// A missing march gets int.MaxValue. Rally attacks get 1, the four attack types 2, scouts
		// 3, reinforcements 4, trades 5 and any other type 0.
		if (marchData == null)
		{
			return int.MaxValue;
		}

		switch (marchData.type)
		{
			case DB.MarchData.MarchType.rally_attack:
			{
				return 1;
			}
			case DB.MarchData.MarchType.attack:
			case DB.MarchData.MarchType.city_attack:
			case DB.MarchData.MarchType.encamp_attack:
			case DB.MarchData.MarchType.gather_attack:
			{
				return 2;
			}
			case DB.MarchData.MarchType.scout:
			{
				return 3;
			}
			case DB.MarchData.MarchType.reinforce:
			{
				return 4;
			}
			case DB.MarchData.MarchType.trade:
			{
				return 5;
			}
			default:
			{
				return 0;
			}
		}
	}

	// Rally
	private static bool CanBeRemoved(DB.RallyData rallyData)
	{
		// A rally leaves the list once it is missing or has reached attacking, waiting to attack
		// or done.
		if (rallyData == null)
		{
			return true;
		}
		else if (rallyData.state == DB.RallyData.RallyState.attacking ||
			rallyData.state == DB.RallyData.RallyState.waitAttacking ||
			rallyData.state == DB.RallyData.RallyState.done)
		{
			return true;
		}
		return false;
	}

	private static void OnRallyAdded(long rallyId)
	{
		// Rallies are tracked only from watchtower level 5. Unlike some marches they are always
		// flagged false in IgnorMap, so GetPriorityEntity can pick them.
		if (GetWatchtowerLevel() >= 5)
		{
			WatchEntity watchEntity = new WatchEntity(WatchType.Rally, rallyId);
			if (!Entities.Contains(watchEntity))
			{
				Entities.Add(watchEntity);
				IgnorMap.Add(watchEntity, false);
				if (onAdded != null)
				{
					onAdded(watchEntity);
				}
			}
			else
			{
				D.warn("[WatchtowerUtilites]OnRallyAdded: duplicated entity found.");
			}
		}
	}

	private static void OnRallyChanged(long rallyId)
	{
		DB.RallyData rallyData = DB.DBManager.inst.DB_Rally.Get(rallyId);
		// A rally change can only trigger removal; no onUpdate is raised here.
		if (CanBeRemoved(rallyData))
		{
			OnRallyRemoved(rallyId);
		}
	}

	private static void OnRallyRemoved(long rallyId)
	{
		int count = Entities.Count;
		for (int i = 0; i < count; i++)
		{
			WatchEntity entity = Entities[i];
			if (entity.m_Type == WatchType.Rally)
			{
				if (entity.m_Id == rallyId)
				{
					Entities.RemoveAt(i);
					if (onRemoved != null)
					{
						onRemoved(entity);
					}
					break;
				}
			}
		}
	}
}
