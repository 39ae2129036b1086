using System;
using System.Collections;
using System.Collections.Generic;
using DB;

/// <summary>
/// The player's city: its buildings (from the DB city map rows of this city, each row's type_id
/// naming a row of ConfigManager's building table, that is a type and a level), its name, place
/// and resources (the DB city row), and the build queue. A building is "in flux" while a
/// construction or demolition job runs on it; the job's data names the building ("building_id")
/// and the queue it uses ("queue": "free" for the normal queue, anything else for the extra, rented
/// one). Building, upgrading, demolishing and cancelling send the server's City: actions; the
/// buildings change when the server's answer updates the DB.
/// </summary>
public class CityManager
{
	public enum ResourceTypes
	{
		FOOD,
		WOOD,
		ORE,
		SILVER,
		GOLD,
	}

	/// <summary>One building of the city.</summary>
	public class BuildingItem
	{
		public long mID;
		public string mType = string.Empty;
		public int mLevel;
		public int mSlotid;
		/// <summary>The construction or demolition job running on the building; 0 for none.</summary>
		public long mBuildingJobID;
		/// <summary>The job of what the building does (training, research, healing, forging…); 0 for none.</summary>
		public long mTrainingJobID;
		/// <summary>True while the building holds something waiting to be collected.</summary>
		public bool mInBuilding;
		/// <summary>What the building holds (the city map row's "in_building").</summary>
		public List<InBuildingData> inBuildingData = new List<InBuildingData>();
	}

	public delegate void OnCreateBuilding(BuildingItem buildingItem, long jobID);
	public delegate void OnUpgradeBuilding(BuildingItem buildingItem, bool hasjob);
	public delegate void OnUpgradeFinished(string type, long buildingId);
	public delegate void OnClearCity();
	public delegate void OnDestroyBuilding(long buildingId, int slotid);
	public delegate void OnResourcesUpdated(long food, long wood, long silver, long ore, long gold);

	public OnCreateBuilding onCreateBuilding;
	public OnUpgradeBuilding onUpgradeBuilding;
	public OnUpgradeFinished onUpgradeFinished;
	public OnUpgradeFinished onUpgradeCancelled;
	public OnClearCity onClearCity;
	public OnDestroyBuilding onDestroyBuilding;
	public OnResourcesUpdated onResourcesUpdated;

	/// <summary>The queue name of the normal build queue in a construction job's data.</summary>
	private const string FREE_QUEUE = "free";
	/// <summary>The queue name of the extra, rented build queue.</summary>
	private const string ADDITION_QUEUE = "addition";

	/// <summary>The benefit that holds the free speed-up time, in seconds.</summary>
	private const string FREE_SPEEDUP_BENEFIT = "prop_speedup_time_value";

	/// <summary>Buildings of this many levels share one model (see GetIconLevelFromBuildingLevel).</summary>
	private const int LEVELS_PER_ICON = 5;

	private static CityManager _inst;

	/// <summary>The player's city: the CityManager made last (PlayerData makes one).</summary>
	public static CityManager inst
	{
		get { return _inst; }
	}

	/// <summary>The buildings of the city by id.</summary>
	public Dictionary<long, BuildingItem> buildings = new Dictionary<long, BuildingItem>();

	/// <summary>The stronghold; null until the city has one.</summary>
	public BuildingItem mStronghold;

	private List<int> m_CityIds = new List<int>();
	private int m_CityId;
	private HashSet<long> m_Cancelling = new HashSet<long>();
	private double m_UpKeep;

	private struct Params
	{
		public const string CITY_ID = "city_id";
		public const string BUILDING_ID = "building_id";
		public const string TYPE = "type";
		public const string SLOT_ID = "slot_id";
		public const string LEVEL = "level";
		public const string INSTANT = "instant";
		public const string TIME = "time";
		public const string GOLD = "gold";
		public const string QUEUE = "queue";
		public const string NAME = "name";
	}

	public CityManager()
	{
		_inst = this;
	}

	/// <summary>Starts following the DB's city tables and the jobs.</summary>
	public void Init()
	{
		DBManager.inst.DB_City.onDataChanged += OnCityChanged;
		DBManager.inst.DB_CityMap.onDataCreated += OnCityMapCreated;
		DBManager.inst.DB_CityMap.onDataUpdated += OnCityMapUpdated;
		DBManager.inst.DB_CityMap.onDataRemove += OnCityMapRemove;
		JobManager.Instance.OnJobCreated += OnJobCreated;
		JobManager.Instance.OnJobRemove += OnJobRemove;
	}

	/// <summary>Takes the player's city ids (a list, the main city first).</summary>
	public void LoadCityIDs(object orgData)
	{
		m_CityIds.Clear();
		ArrayList ids = orgData as ArrayList;
		if (ids == null)
		{
			ids = new ArrayList { orgData };
		}
		for (int i = 0; i < ids.Count; i++)
		{
			int id;
			if (ids[i] != null && int.TryParse(ids[i].ToString(), out id))
			{
				m_CityIds.Add(id);
			}
		}
		m_CityId = m_CityIds.Count > 0 ? m_CityIds[0] : 0;
	}

	/// <summary>
	/// Brings the building list of the main city in line with the DB city map and the running
	/// jobs. A building already listed keeps its BuildingItem (the city's views hold it), updated
	/// in place; buildings no longer in the DB are dropped.
	/// </summary>
	public void LoadCityData()
	{
		HashSet<long> found = new HashSet<long>();
		Dictionary<CityMapKey, CityMapData>.ValueCollection.Enumerator it = DBManager.inst.DB_CityMap.cityMapDataEnumerator;
		while (it.MoveNext())
		{
			if (it.Current.cityId != m_CityId)
			{
				continue;
			}
			BuildingItem item = GetBuildingFromID(it.Current.buildingId);
			if (item == null)
			{
				AddBuilding(it.Current);
			}
			else
			{
				ApplyRow(item, it.Current);
			}
			found.Add(it.Current.buildingId);
		}
		foreach (long id in new List<long>(buildings.Keys))
		{
			if (!found.Contains(id))
			{
				if (mStronghold == buildings[id])
				{
					mStronghold = null;
				}
				buildings.Remove(id);
			}
		}
		CalculateUpKeep();
	}

	/// <summary>Tells the city's views to start over and to create every building.</summary>
	public void BuildCityFromDB()
	{
		if (onClearCity != null)
		{
			onClearCity();
		}
		LoadCityData();
		if (onCreateBuilding != null)
		{
			foreach (BuildingItem item in new List<BuildingItem>(buildings.Values))
			{
				onCreateBuilding(item, item.mBuildingJobID);
			}
		}
	}

	#region city

	public int GetCityID()
	{
		return m_CityId;
	}

	private CityData CityRow
	{
		get { return DBManager.inst.DB_City.Get(m_CityId); }
	}

	public string GetName()
	{
		CityData city = CityRow;
		return city == null ? string.Empty : city.cityName;
	}

	/// <summary>Keeps the new name once the server has accepted it.</summary>
	public void SetCityName(string name)
	{
		CityData city = CityRow;
		if (city != null)
		{
			city.cityName = name;
		}
	}

	/// <summary>The city's place on the kingdom map.</summary>
	public Coordinate Location
	{
		get
		{
			CityData city = CityRow;
			return city == null ? new Coordinate() : city.cityLocation;
		}
	}

	/// <summary>The troops' food upkeep per hour, as CalculateUpKeep last counted it.</summary>
	public double CityUpKeep
	{
		get { return m_UpKeep; }
	}

	/// <summary>Counts the food per hour that the city's troops eat: each troop's upkeep times its count.</summary>
	public void CalculateUpKeep()
	{
		double upkeep = 0;
		CityData city = CityRow;
		if (city != null)
		{
			foreach (KeyValuePair<string, int> troop in city.cityTroops.troops)
			{
				Unit_StatisticsInfo unit = ConfigManager.inst.DB_Unit_Statistics.GetData(troop.Key);
				if (unit != null)
				{
					upkeep += unit.Upkeep * troop.Value;
				}
			}
		}
		m_UpKeep = upkeep;
	}

	/// <summary>Changes the city's count of a troop kind here in the client (a fight of the player's own).</summary>
	public void OffsetTroopTypeCount(string troopClass, int amount)
	{
		CityData city = CityRow;
		if (city == null)
		{
			return;
		}
		int count = city.cityTroops.GetTroopsCount(troopClass) + amount;
		city.cityTroops.troops[troopClass] = count > 0 ? count : 0;
		CalculateUpKeep();
	}

	private void OnCityChanged(long cityId)
	{
		if (cityId != m_CityId)
		{
			return;
		}
		CalculateUpKeep();
		if (onResourcesUpdated == null)
		{
			return;
		}
		CityData city = CityRow;
		long gold = 0;
		UserData user = DBManager.inst.DB_User.Get(city.uid);
		if (user != null)
		{
			gold = user.currency.gold;
		}
		onResourcesUpdated(
			city.resources.GetCurrentResource(CityResourceInfo.ResourceType.FOOD),
			city.resources.GetCurrentResource(CityResourceInfo.ResourceType.WOOD),
			city.resources.GetCurrentResource(CityResourceInfo.ResourceType.SILVER),
			city.resources.GetCurrentResource(CityResourceInfo.ResourceType.ORE),
			gold);
	}

	#endregion

	#region buildings

	public BuildingItem GetBuildingFromID(long buildingId)
	{
		BuildingItem item;
		buildings.TryGetValue(buildingId, out item);
		return item;
	}

	public BuildingItem FindBuildingItem(long buildingId)
	{
		return GetBuildingFromID(buildingId);
	}

	/// <summary>The first building of that type; null when the city has none.</summary>
	public BuildingItem GetBuildingFromType(string type)
	{
		foreach (BuildingItem item in buildings.Values)
		{
			if (item.mType == type)
			{
				return item;
			}
		}
		return null;
	}

	public List<BuildingItem> GetBuildingsByType(string type)
	{
		List<BuildingItem> result = new List<BuildingItem>();
		foreach (BuildingItem item in buildings.Values)
		{
			if (item.mType == type)
			{
				result.Add(item);
			}
		}
		return result;
	}

	/// <summary>The building of that type that has a job running on what it does (training, healing…); null when none has.</summary>
	public BuildingItem GetBuildingWithActionTimer(string type)
	{
		foreach (BuildingItem item in buildings.Values)
		{
			if (item.mType == type && item.mTrainingJobID != 0)
			{
				return item;
			}
		}
		return null;
	}

	/// <summary>The highest level among the city's buildings of that type; 0 when it has none.</summary>
	public int GetHighestBuildingLevelFor(string type)
	{
		int level = 0;
		foreach (BuildingItem item in buildings.Values)
		{
			if (item.mType == type && item.mLevel > level)
			{
				level = item.mLevel;
			}
		}
		return level;
	}

	/// <summary>
	/// One StrongholdInfoDlg.BuildingLevelInfo for each kind of building the city has (its name
	/// key and highest level), in the order of the kinds' first buildings: the rural ones (building
	/// table's City_Zone "rural") into ruralLevels, the others into urbanLevels.
	/// </summary>
	public void GetBuildingLevelData(ArrayList ruralLevels, ArrayList urbanLevels)
	{
		List<string> done = new List<string>();
		foreach (BuildingItem item in buildings.Values)
		{
			if (done.Contains(item.mType))
			{
				continue;
			}
			done.Add(item.mType);
			BuildingInfo info = ConfigManager.inst.DB_Building.GetData(item.mType, item.mLevel);
			if (info == null)
			{
				continue;
			}
			StrongholdInfoDlg.BuildingLevelInfo level = new StrongholdInfoDlg.BuildingLevelInfo();
			level.mName = info.Building_LOC_ID;
			level.mLevel = GetHighestBuildingLevelFor(item.mType);
			if (info.City_Zone == "rural")
			{
				ruralLevels.Add(level);
			}
			else
			{
				urbanLevels.Add(level);
			}
		}
	}

	/// <summary>
	/// The model level of a building level: each LEVELS_PER_ICON levels share one model, so levels
	/// 1 to 5 give 1, 6 to 10 give 2. The same steps hold for every type.
	/// </summary>
	public int GetIconLevelFromBuildingLevel(int level, string type = null)
	{
		if (level < 1)
		{
			return 1;
		}
		return (level - 1) / LEVELS_PER_ICON + 1;
	}

	private BuildingItem AddBuilding(CityMapData data)
	{
		BuildingItem item = new BuildingItem();
		item.mID = data.buildingId;
		buildings[item.mID] = item;
		ApplyRow(item, data);
		// The server's update lists the jobs before the city map, so a new building's jobs may
		// already be running.
		foreach (KeyValuePair<long, JobHandle> job in JobManager.Instance.GetJobDict())
		{
			if (BuildingOfJob(job.Value) == item)
			{
				AttachJob(job.Value);
			}
		}
		return item;
	}

	/// <summary>Takes type, level, slot and contents from the city map row; returns true when the level changed.</summary>
	private bool ApplyRow(BuildingItem item, CityMapData data)
	{
		int oldLevel = item.mLevel;
		BuildingInfo info = ConfigManager.inst.DB_Building.GetData(data.typeId);
		if (info != null)
		{
			item.mType = info.Type;
			item.mLevel = info.Building_Lvl;
		}
		item.mSlotid = data.slotId;
		item.inBuildingData = data.inBuildingData;
		item.mInBuilding = data.inBuildingData.Count > 0;
		if (item.mType == "stronghold")
		{
			mStronghold = item;
		}
		return item.mLevel != oldLevel;
	}

	private void OnCityMapCreated(CityMapData data)
	{
		if (data.cityId != m_CityId || buildings.ContainsKey(data.buildingId))
		{
			return;
		}
		BuildingItem item = AddBuilding(data);
		if (onCreateBuilding != null)
		{
			onCreateBuilding(item, item.mBuildingJobID);
		}
	}

	private void OnCityMapUpdated(CityMapData data)
	{
		if (data.cityId != m_CityId)
		{
			return;
		}
		BuildingItem item = GetBuildingFromID(data.buildingId);
		if (item == null)
		{
			OnCityMapCreated(data);
			return;
		}
		if (ApplyRow(item, data) && onUpgradeBuilding != null)
		{
			onUpgradeBuilding(item, item.mBuildingJobID != 0);
		}
	}

	private void OnCityMapRemove(CityMapData data)
	{
		BuildingItem item = GetBuildingFromID(data.buildingId);
		if (data.cityId != m_CityId || item == null)
		{
			return;
		}
		buildings.Remove(item.mID);
		if (mStronghold == item)
		{
			mStronghold = null;
		}
		if (onDestroyBuilding != null)
		{
			onDestroyBuilding(item.mID, item.mSlotid);
		}
	}

	#endregion

	#region jobs and the build queue

	private static bool IsBuildJob(JobEvent jobEvent)
	{
		return jobEvent == JobEvent.JOB_BUILDING_CONSTRUCTION || jobEvent == JobEvent.JOB_BUILDING_DECONSTRUCTION;
	}

	/// <summary>The building that the job's data names; null when it names none of the city's.</summary>
	private BuildingItem BuildingOfJob(JobHandle job)
	{
		Hashtable data = job.Data as Hashtable;
		long buildingId;
		if (data == null || !data.ContainsKey(Params.BUILDING_ID) || data[Params.BUILDING_ID] == null
			|| !long.TryParse(data[Params.BUILDING_ID].ToString(), out buildingId))
		{
			return null;
		}
		return GetBuildingFromID(buildingId);
	}

	/// <summary>Notes the job on its building; returns that building, or null.</summary>
	private BuildingItem AttachJob(JobHandle job)
	{
		BuildingItem item = BuildingOfJob(job);
		if (item == null)
		{
			return null;
		}
		if (IsBuildJob(job.GetJobEvent()))
		{
			item.mBuildingJobID = job.GetJobID();
		}
		else
		{
			item.mTrainingJobID = job.GetJobID();
		}
		return item;
	}

	private void OnJobCreated(long jobId)
	{
		JobHandle job = JobManager.Instance.GetJob(jobId);
		BuildingItem item = job == null ? null : AttachJob(job);
		if (item != null && IsBuildJob(job.GetJobEvent()) && onUpgradeBuilding != null)
		{
			onUpgradeBuilding(item, true);
		}
	}

	private void OnJobRemove(long jobId)
	{
		foreach (BuildingItem item in buildings.Values)
		{
			if (item.mTrainingJobID == jobId)
			{
				item.mTrainingJobID = 0;
			}
			if (item.mBuildingJobID == jobId)
			{
				item.mBuildingJobID = 0;
				bool cancelled = m_Cancelling.Remove(item.mID);
				OnUpgradeFinished handler = cancelled ? onUpgradeCancelled : onUpgradeFinished;
				if (handler != null)
				{
					handler(item.mType, item.mID);
				}
			}
		}
	}

	/// <summary>The build queue ("free" or the extra one) that the building's running build job uses; null when it has none.</summary>
	private string QueueOf(BuildingItem item)
	{
		JobHandle job = JobManager.Instance.GetJob(item.mBuildingJobID);
		if (item.mBuildingJobID == 0 || job == null)
		{
			return null;
		}
		Hashtable data = job.Data as Hashtable;
		return data != null && data[Params.QUEUE] != null ? data[Params.QUEUE].ToString() : ADDITION_QUEUE;
	}

	/// <summary>How many buildings are being built or demolished.</summary>
	public int GetBuildingsInFlux()
	{
		int count = 0;
		foreach (BuildingItem item in buildings.Values)
		{
			if (QueueOf(item) != null)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>How many buildings are being built in the normal ("free") queue.</summary>
	public int GetBuildingsInNormalFlux()
	{
		int count = 0;
		foreach (BuildingItem item in buildings.Values)
		{
			if (QueueOf(item) == FREE_QUEUE)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>How many buildings are being built in the extra queue.</summary>
	public int GetBuildingsInAdditionlFlux()
	{
		int count = 0;
		foreach (BuildingItem item in buildings.Values)
		{
			string queue = QueueOf(item);
			if (queue != null && queue != FREE_QUEUE)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>A building being built or demolished; null when none is.</summary>
	public BuildingItem FindFluxBuilding()
	{
		foreach (BuildingItem item in buildings.Values)
		{
			if (QueueOf(item) != null)
			{
				return item;
			}
		}
		return null;
	}

	/// <summary>The building that holds the normal ("free") build queue; null when that queue is idle.</summary>
	public BuildingItem FindFreeBuildQueueFluxBuilding()
	{
		foreach (BuildingItem item in buildings.Values)
		{
			if (QueueOf(item) == FREE_QUEUE)
			{
				return item;
			}
		}
		return null;
	}

	/// <summary>The building whose build job ends first; null when none is being built.</summary>
	public BuildingItem FindShortestFluxBuilding()
	{
		BuildingItem best = null;
		int bestLeft = 0;
		foreach (BuildingItem item in buildings.Values)
		{
			if (QueueOf(item) == null)
			{
				continue;
			}
			int left = JobManager.Instance.GetJob(item.mBuildingJobID).LeftTime();
			if (best == null || left < bestLeft)
			{
				best = item;
				bestLeft = left;
			}
		}
		return best;
	}

	/// <summary>
	/// The seconds at the end of a job that the player may skip for free: the speed-up time
	/// benefit's value ("prop_speedup_time_value", summed over its sources), which is what the
	/// SPEEDUP_TIME property gives on a base of 0.
	/// </summary>
	public int GetFreeSpeedUpTime()
	{
		return (int)DBManager.inst.DB_Local_Benefit.Get(FREE_SPEEDUP_BENEFIT).total;
	}

	/// <summary>The queue a new build takes: the normal one while it is idle, else the extra one.</summary>
	private string NextQueue()
	{
		return GetBuildingsInNormalFlux() == 0 ? FREE_QUEUE : ADDITION_QUEUE;
	}

	#endregion

	#region City: actions

	/// <summary>
	/// Builds a building of that type on the slot: instant for gold at once, else over time
	/// (speedTime, the build time after benefits, and the gold for missing resources).
	/// </summary>
	public void CreateBuilding(string type, int slotId, int level, bool instant, double speedTime, int gold)
	{
		Hashtable postData = Utils.Hash(
			Params.CITY_ID, m_CityId,
			Params.TYPE, type,
			Params.SLOT_ID, slotId,
			Params.LEVEL, level,
			Params.INSTANT, instant,
			Params.TIME, (int)Math.Ceiling(speedTime),
			Params.GOLD, gold,
			Params.QUEUE, NextQueue());
		MessageHub.inst.GetPortByAction(PortType.CITY_ADD_OBJECT).SendRequest(postData, null, true);
	}

	/// <summary>Upgrades the building one level: instant for gold at once, else over time.</summary>
	public void UpgradeBuilding(long buildingId, bool instant, double speedTime, int gold)
	{
		Hashtable postData = Utils.Hash(
			Params.CITY_ID, m_CityId,
			Params.BUILDING_ID, buildingId,
			Params.INSTANT, instant,
			Params.TIME, (int)Math.Ceiling(speedTime),
			Params.GOLD, gold,
			Params.QUEUE, NextQueue());
		MessageHub.inst.GetPortByAction(PortType.CITY_UPGRADE_OBJECT).SendRequest(postData, null, true);
	}

	/// <summary>Demolishes the building over that many seconds; 0 demolishes it at once.</summary>
	public void DeconstructBuilding(long buildingId, int time, Action callback)
	{
		Hashtable postData = Utils.Hash(
			Params.CITY_ID, m_CityId,
			Params.BUILDING_ID, buildingId,
			Params.INSTANT, time == 0,
			Params.TIME, time,
			Params.QUEUE, NextQueue());
		MessageHub.inst.GetPortByAction(PortType.CITY_DECONSTRUCT_OBJECT).SendRequest(postData, (bool ret, object data) =>
		{
			if (ret && callback != null)
			{
				callback();
			}
		}, true);
	}

	/// <summary>Stops the building's construction; its job's end is then reported as cancelled.</summary>
	public void CancelBuild(long buildingId, Action callback)
	{
		SendCancel(buildingId, callback);
	}

	/// <summary>Stops the building's demolition; its job's end is then reported as cancelled.</summary>
	public void CancelDeconstruct(long buildingId, Action callback)
	{
		SendCancel(buildingId, callback);
	}

	private void SendCancel(long buildingId, Action callback)
	{
		m_Cancelling.Add(buildingId);
		Hashtable postData = Utils.Hash(Params.CITY_ID, m_CityId, Params.BUILDING_ID, buildingId);
		MessageHub.inst.GetPortByAction(PortType.CITY_CANCEL_BUILD).SendRequest(postData, (bool ret, object data) =>
		{
			if (!ret)
			{
				m_Cancelling.Remove(buildingId);
			}
			else if (callback != null)
			{
				callback();
			}
		}, true);
	}

	#endregion
}
