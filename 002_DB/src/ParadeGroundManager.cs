/*
 * Lays out the city's troops on a fixed ground of 31 ParadeGroundSlot objects. FreshCityTroops
 * rebuilds the shared static troopsParam from the city's troop records, and each AddMoreTroops
 * call reruns SetParadeGround, which splits every troop type's count into slots and clears the
 * unused ones. City troop events from DBManager are hooked while the component is enabled, and
 * they trigger a full refresh for the player's own city.
 */
using UnityEngine;
using DB;

public class ParadeGroundManager : MonoBehaviour {
	private const int MIN_SLOT_TROOP_NUM = 112;
	public const int PARADE_GROUND_SLOT_FULL_BASE_COUNT = 26;
	public const int PARADE_GROUND_SLOT_COUNT = 31;
	private const int PARADE_GROUND_SLOT_COL_COUNT = 8;
	private const int PARADE_GROUND_SLOT_HEIGHT = 100;
	private const int PARADE_GROUND_SLOT_WIDTH = 100;

	public ParadeGroundSlot[] slots;
	
	/// <summary>
	/// This field is static, so every ParadeGroundManager shares one set of counts, and
	/// SetParadeGround replaces it with whatever object it is given.
	/// </summary>
	public static ParadeGroundTroopsInfo troopsParam = new ParadeGroundTroopsInfo();
	
	public void Awake() {
		Init();
	}

	public void OnEnable() {
		if (DBManager.inst != null) {
			// Handlers are added here and removed in OnDisable, so only an enabled manager reacts
			// to city troop changes.
			DBManager.inst.DB_City.onCityTroopChanged += OnCityDataUpdate;
			DBManager.inst.DB_City.onDataRemoved +=FreshCityTroops;
		}
	}

	public void OnDisable() {
		if (DBManager.inst != null) {
			DBManager.inst.DB_City.onCityTroopChanged -= OnCityDataUpdate;
			DBManager.inst.DB_City.onDataRemoved -=FreshCityTroops;
		}
	}
	
	public void Init() {
	}

	public void FreshCityTroops() {
		CityTroopsInfo troops = PlayerData.inst.playerCityData.cityTroops;
		// Counts in this dictionary are subtracted after the city totals are added, so the troops
		// it lists are left off the ground.
		System.Collections.Generic.Dictionary<TroopType, int> dict = CityTroopsAnimManager.inst.cityTroops;
		troopsParam.Clear();
		ClearParadeGround();
		foreach(var item in troops.troops.Keys){
			Unit_StatisticsInfo unitData = ConfigManager.inst.DB_Unit_Statistics.GetData(item);
			if(unitData != null){
				AddMoreTroops(unitData.GetUnitType(),troops.troops[item]);
			}
		}
		foreach(var item in dict.Keys){
			AddMoreTroops(item,-dict[item]);
		}
	}

	public void AddMoreTroops(TroopType troopType,int troopCount){
		// Every call lays out all slots again, so a refresh over N keys runs the full layout N
		// times.
		troopsParam[troopType] += troopCount;
		SetParadeGround(troopsParam);
	}

	public void ClearParadeGround() {
		for (int i=0; i<PARADE_GROUND_SLOT_COUNT; ++i) {
			slots[i].Clear();
		}
	}

	public void SetParadeGround(ParadeGroundTroopsInfo info) {

		troopsParam = info;
		
		TroopType[] groundTroopType = new TroopType[PARADE_GROUND_SLOT_COUNT];
		int[] slotTroopCount = new int[PARADE_GROUND_SLOT_COUNT];
		int slotIndex = 0;

		int slotNum = 0;
		int unitSlotTroopCount = 0;
		
		// Full mode is chosen when 112 troops per slot would need more than 31 slots in total.
		bool bIsSlotFull = IsSlotFull(info);
		for (int i=0; i<5; ++i) {
			if (bIsSlotFull){
				// Full-mode example: 3000 troops of type 0 and 1000 of type 1 would need 27 + 9 =
				// 36 slots at 112 each. Type 0 therefore gets ceil(26 * 0.75) = 20 slots, and each
				// slot stands for 4000 / 26 = 153 troops.
				slotNum = Mathf.CeilToInt(PARADE_GROUND_SLOT_FULL_BASE_COUNT * ((float)info[i]/(float)info.totalTroopCount));
				unitSlotTroopCount = info.totalTroopCount / PARADE_GROUND_SLOT_FULL_BASE_COUNT;
			}
			else {
				// Normal example: 300 troops of one type take ceil(300 / 112) = 3 slots.
				slotNum = Mathf.CeilToInt(info[i]/(float)MIN_SLOT_TROOP_NUM);
				unitSlotTroopCount = MIN_SLOT_TROOP_NUM;
			}
			if( slotNum < 1 ) continue;
			
			// All but the last slot of a type are shown as complete. The loop stops once all 31
			// slots are used, so later types may get none.
			for (int j=0; slotIndex < PARADE_GROUND_SLOT_COUNT && j<slotNum-1; ++j,++slotIndex) {
				groundTroopType[slotIndex] = (TroopType)i;
				slotTroopCount[slotIndex] = MIN_SLOT_TROOP_NUM;
				slots[slotIndex].SetSlot((TroopType)i,unitSlotTroopCount,unitSlotTroopCount);
			}
			if (slotNum > 0 && slotIndex<PARADE_GROUND_SLOT_COUNT) {
				groundTroopType[slotIndex] = (TroopType)i;
				slotTroopCount[slotIndex] = info[i] % MIN_SLOT_TROOP_NUM;
				// The last slot holds the remainder, or a whole slot when the count divides
				// evenly: 300 troops leave 300 % 112 = 76, shown as 76 of 112.
				slots[slotIndex].SetSlot((TroopType)i, (info[i] % unitSlotTroopCount == 0) ? unitSlotTroopCount : info[i] % unitSlotTroopCount, unitSlotTroopCount);
				++slotIndex;
			}
		}
		for (int i=slotIndex; i<PARADE_GROUND_SLOT_COUNT; ++i) {
			slots[i].Clear();
		}
	}

	void OnCityDataUpdate(long cityId)
	{
		//only deal with self city
		if(cityId == PlayerData.inst.cityId)
		{
			FreshCityTroops();
		}
	}

	private bool IsSlotFull(ParadeGroundTroopsInfo info)
	{
		int num = 0;
		for (int i=0; i<info.troopTypeCount; ++i) {
			num += Mathf.CeilToInt(info[i]/(float)MIN_SLOT_TROOP_NUM);
		}
		if(num>PARADE_GROUND_SLOT_COUNT)
			return true;
		return false;
	}
	
	public class ParadeGroundTroopsInfo {
		private int _totalTroopCount;
		private int[] _troopCount = new int[5];
		public ParadeGroundTroopsInfo(){}
		
		public int totalTroopCount{
			get{
				return _totalTroopCount;
			}
			private set{
				_totalTroopCount = value;
			}
		}
		
		public int troopTypeCount {
			get { return _troopCount.Length; }
		}
		
		public int this[TroopType type] {
			// Type values at or past the array length read as 0, and writes to them are ignored. A
			// changed value recomputes totalTroopCount from all entries.
			get { if ((int)type >= troopTypeCount) return 0; return _troopCount[(int)type]; }
			set {
				if ((int)type >= troopTypeCount)
					return;
				
				if (_troopCount[(int)type] != value) {
					_troopCount[(int)type] = value;
					
					int count = 0;
					for (int i=0; i<troopTypeCount; ++i) {
						count += _troopCount[i];
					}
					totalTroopCount = count;
				}
			}
		}
		
		public int this[int inIndex] {
			get { if (inIndex >= troopTypeCount) return 0; return _troopCount[inIndex]; }
			set {
				if (inIndex >= troopTypeCount)
					return;
				// Writes by index do not update totalTroopCount.
				_troopCount[inIndex] = value;
			}
		}
		
		/// <summary>
		/// Only the per-type counts are zeroed; totalTroopCount keeps its value until the next
		/// change through the TroopType indexer.
		/// </summary>
		public void Clear() {
			for (int i=0; i<_troopCount.Length; ++i) {
				_troopCount[i] = 0;
			}
		}
	}
}
