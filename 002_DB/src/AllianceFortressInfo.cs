/*
 * Panel showing one fortress's state, durability, troop label and troop count, plus a countdown
 * while a timed job runs. SeedData stores the coordinate, renders once and subscribes to the
 * per-second Oscillator event, which re-reads the record and re-renders each second. Clear
 * unsubscribes. The hasInited flag stops repeated SeedData calls from adding the handler twice.
 */
using UnityEngine;

using I2.Loc;

using DB;

public class AllianceFortressInfo : MonoBehaviour
{
	public Icon defaultGroup;
	public GameObject timeGroup;
	public UILabel remainTime;

	Coordinate cor;
	bool hasInited;

	#region init
	public void SeedData (Coordinate location)
	{
		cor = location ;
		AllianceFortressData data = DBManager.inst.DB_AllianceFortress.GetDataByCoordinate (cor);
		UpdateData ();

		if (!hasInited) {
			AddEventHandler ();
		}
	}

	void UpdateData ()
	{
		AllianceFortressData data = DBManager.inst.DB_AllianceFortress.GetDataByCoordinate (cor);
		// A missing record logs a warning and leaves the previous texts in place; the per-second
		// tick keeps trying again.
		if (data == null) {
			UnityEngine.Debug.LogWarning ("lack AllianceFortressData!!");
			return;
		}

		string stateContent = PVPFortressBanner.GetStateString (data.State);
		// Both pairs render as current/max; e.g. durability 750 of 1000 shows "750/1000".
		string durabilityContent = AllianceBuildUtils.CalcCurrentFortressDurabilityByFortressData (data).ToString ()
			+ "/" + AllianceBuildUtils.GetFullDurability ().ToString ();
		string troopTypeContent = GetTroopType (data.State);
		string troopHostypalContent = AllianceBuildUtils.GetCurrentTroopCount (data).ToString ()
			+ "/" + AllianceBuildUtils.GetMaxTroopCount (data).ToString ();

		// Only building, repairing and demolishing show the remaining job time; every other state
		// hides the time group.
		switch (data.State) {
			case "building":
			case "repairing":
			case "demolishing":
			timeGroup.SetActive (true);
			int leftTime = AllianceBuildUtils.GetBuildingJobLeftTime (data);
			remainTime.text = Utils.FormatTime (leftTime, true);
			break;
			default:
			timeGroup.SetActive (false);
			break;
		}

		defaultGroup.SetData (null, new string[]{ stateContent, durabilityContent, troopTypeContent, troopHostypalContent });
	}

	public void Clear ()
	{
		RemoveEventHandler ();
	}
	#endregion

	#region event handler
	void AddEventHandler ()
	{
		hasInited = true;

		Oscillator.Instance.secondEvent += Process;
	}

	void Process (int time)
	{
		UpdateData ();
	}

	void RemoveEventHandler ()
	{
		hasInited = false;

		Oscillator.Instance.secondEvent -= Process;
	}
	#endregion

	#region text content
	public string GetTroopType (string state)
	{
		switch (state) {
			case "building":
			return Utils.XLAT ("alliance_fort_constructing_troops");
			case "defending":
			return Utils.XLAT ("alliance_fort_garrisoned_troops");
			case "repairing":
			return Utils.XLAT ("alliance_fort_repairing_troops");
			case "demolishing":
			return Utils.XLAT ("alliance_fort_demolishing_troops");
			default:
			return Utils.XLAT ("alliance_fort_troops");
		}
	}
	#endregion
}
