/*
 * Fills two fixed rows of rally slot controllers for a fortress from a local rally table keyed by
 * fortress id and 1-based slot index. Indices 1 to MAX_TOP_COUNT go to the top row and the rest go
 * to the bottom row. SetData seeds the table from rallies whose defender is the fortress location,
 * renders both rows, and then follows the table's update and remove events one slot at a time.
 * SetData can also switch the fortress hospital view.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using DB;

public class AllianceFortressSlotContainer : MonoBehaviour
{
	public AllianceFortressEmptySlotItem[] topEmptySlotItems;
	public AllianceFortressEmptySlotItem[] bottomEmptySlotItems;

	public PVP_FortressRallyItemController[] topFullSlotItems;
	public PVP_FortressRallyItemController[] bottomFullSlotItems;


	AllianceFortressData data;
	CityData localCity;
	int localHospitalMaxTpNum;
	Coordinate currentRequestHosCor;

	public void SetData (AllianceFortressData t)
	{
		data = t;
		localCity = DBManager.inst.DB_City.Get (PlayerData.inst.cityId);

		// instantiate to local DB
		DBManager.inst.DB_PVP_Fortress_Rally.Initialize (data.fortressId);
		List<RallyData> rdList = DBManager.inst.DB_March.getRallyDataByDefender (0, data.Location);
		List<WoundedTroopsContainer.IdDic> troopIds = new List<WoundedTroopsContainer.IdDic> ();
		foreach (var item in rdList) {
			DBManager.inst.DB_PVP_Fortress_Rally.UpdateData (data.fortressId, AllianceBuildUtils.GetDefaultTypeData (item));
		}
		UpdateData ();
		AddEventHandler ();

		AllianceData ad = DBManager.inst.DB_Alliance.Get (PlayerData.inst.allianceId);
		// Because && binds tighter than ||, this block runs when the player's alliance exists and
		// the member's title holds the FORTRESS right, or whenever the owning alliance id is 0.
		// The switch itself also needs at least one troop entry and an owning alliance id above 0.
		if (ad != null && AllianceManager.inst.ExistRightKey (DBManager.inst.DB_member.Get (PlayerData.inst.uid).title,
			                                      AllianceManager.ManagementKey.FORTRESS) || data.OwnerAllianceID == 0) {
			// Builds the hospital troop list using the local city's total hospital capacity.
			troopIds = data.hospital.GetDefaultTypeData (localCity.getHospitalMaxTotalNum ());
			if (troopIds.Count > 0 && data.OwnerAllianceID > 0) {
				// Remembers the fortress location the hospital request was made for.
				currentRequestHosCor = data.Location;
				AllianceBuildUtils.SwitchFortressHospital (MapHelper.FORTRESS_TYPE, troopIds);
			}
		}
	}

	void UpdateData ()
	{
		UpdateTopSlotInfo ();
		UpdateBottomSlotInfo ();
	}

	void AddEventHandler ()
	{
		DBManager.inst.DB_PVP_Fortress_Rally.onUpdateTypeData += OnUpdateTypeData;
		DBManager.inst.DB_PVP_Fortress_Rally.onRemoveTypeData += OnRemoveTypeData;
	}

	void RemoveEventHandler ()
	{
		DBManager.inst.DB_PVP_Fortress_Rally.onUpdateTypeData -= OnUpdateTypeData;
		DBManager.inst.DB_PVP_Fortress_Rally.onRemoveTypeData -= OnRemoveTypeData;
	}

	/// <summary>
	/// Drops this fortress's local rally entries and unsubscribes; before any SetData there is
	/// nothing to undo.
	/// </summary>
	public void Clear ()
	{
		if (data != null) {
			DBManager.inst.DB_PVP_Fortress_Rally.Clear (data.fortressId);
			RemoveEventHandler ();
		}
	}

	void UpdateTopSlotInfo ()
	{
		PVP_FortressRallyItemController rdItem = null;
		for (int i = 0, max = topFullSlotItems.Length; i < max; i++) {
			rdItem = topFullSlotItems [i];

			rdItem.Clear ();
			// Top slots read table indices 1 to the array length. Each controller is cleared
			// first, so a slot with no entry shows empty.
			ITypeData td = DBManager.inst.DB_PVP_Fortress_Rally.GetData (data.fortressId, i + 1);
			if (td != null && rdItem.data) {
				rdItem.seedData (Convert.ToInt32 (td.identifier), data.Location, td.OwnerId, "defend");
			}
		}
	}

	void UpdateBottomSlotInfo ()
	{
		PVP_FortressRallyItemController rdItem = null;
		for (int i = 0, max = bottomFullSlotItems.Length; i < max; i++) {
			rdItem = bottomFullSlotItems [i];

			rdItem.Clear ();
			// Bottom slots continue after the top ones; e.g. if MAX_TOP_COUNT were 5, bottom
			// controller 0 would read table index 6.
			ITypeData td = DBManager.inst.DB_PVP_Fortress_Rally.GetData (data.fortressId, i + 1 + Params.MAX_TOP_COUNT);
			if (td != null && rdItem) {
				rdItem.seedData (Convert.ToInt32 (td.identifier), data.Location, td.OwnerId, "defend");
			}
		}
	}

	void OnUpdateTypeData (long fortress_id, int slot_idx, ITypeData td)
	{
		// An update without data is ignored; removals arrive through OnRemoveTypeData.
		if (td == null) {
			return;
		}
		if (data.fortressId == fortress_id) {
			// Converts the 1-based slot index to an array position, e.g. index 3 goes to top[2];
			// with MAX_TOP_COUNT 5, index 7 goes to bottom[1]. Events for other fortresses are
			// ignored.
			if (slot_idx <= Params.MAX_TOP_COUNT) {//top
				topFullSlotItems [slot_idx - 1].Clear ();
				topFullSlotItems [slot_idx - 1].seedData (Convert.ToInt32 (td.identifier), data.Location, td.OwnerId, "defend");
			} else {//bottom
				bottomFullSlotItems [slot_idx - Params.MAX_TOP_COUNT - 1].Clear ();
				bottomFullSlotItems [slot_idx - Params.MAX_TOP_COUNT - 1].seedData (Convert.ToInt32 (td.identifier), data.Location, td.OwnerId, "defend");
			}
		}
	}

	void OnRemoveTypeData (long fortress_id, int slot_idx)
	{
		if (data.fortressId == fortress_id) {
			if (slot_idx <= Params.MAX_TOP_COUNT) {//top
				topFullSlotItems [slot_idx - 1].Clear ();
			} else {//bottom
				bottomFullSlotItems [slot_idx - Params.MAX_TOP_COUNT - 1].Clear ();
			}
		}
	}
}
