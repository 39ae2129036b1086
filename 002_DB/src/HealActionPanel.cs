/*
 * Shows the cost and time of healing the troops selected in the hospital list, and sends the heal
 * request. The owner passes its shared list of HealTroopInfo entries to Init. If the hospital
 * already runs a timed action, Init hands over to the busy panel. Otherwise it sums per-unit food,
 * wood, silver and ore costs and the heal time from the unit statistics, then prices them in gold
 * and keeps the results in fields. The heal buttons later read those fields to choose between a
 * plain request, a resource-purchase popup, or an instant gold heal. Init may be called again
 * whenever the selection or the resources change.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using I2.Loc;
using UI;

public class HealActionPanel : MonoBehaviour {
	public UILabel mFoodValue;
	public UILabel mWoodValue;
	public UILabel mOreValue;
	public UILabel mSilverValue;
	public UILabel selectedCount;
	public GameObject healingGameobject;
	public GameObject toHealGameobject;
	public HealBusyPanel busyPanel;

	public UIButton queueBtn;
	public UIButton instantBtn;
	public UIButton normalBtn;

	public UILabel instantLabel;
	public UILabel normalLabel;

	List<HealTroopInfo> healList;
	/// <summary>
	/// Both lack tables are replaced by each CalculateCost call; OnHealPressed recalculates just
	/// before reading them, so they match the current selection.
	/// </summary>
	Dictionary<string, int> m_lackitem = new Dictionary<string, int>(1);
	Dictionary<string, int> m_lackRes = new Dictionary<string, int>(4);
	/// <summary>
	/// Reused request table: after CalculateCost it holds only the resources entry, and it is
	/// handed to the resource popup as the required amounts.
	/// </summary>
	Hashtable itemHT = new Hashtable();
	private int gold;
	System.Action OnQueueAllPressed;

	public void Init(List<HealTroopInfo> healList, System.Action OnQueueAllPressed)
	{
		this.healList = healList;
		this.OnQueueAllPressed = OnQueueAllPressed;
		SwitchStatus();
	}

	private void SwitchStatus()
	{
		// A hospital with a running action timer means a heal is already in progress, so the busy
		// panel is shown instead of the cost view.
		CityManager.BuildingItem bi = CityManager.inst.GetBuildingWithActionTimer("hospital");
		toHealGameobject.SetActive(bi == null);
		healingGameobject.SetActive(bi != null);

		if (bi != null)
		{
			busyPanel.Init();
		}
		else
		{
			CalculateCost();
		}

		// The selected count is refreshed in both states; it sums healing over every entry, e.g.
		// 10 + 5 gives 15.
		selectedCount.text = CalcTotalQueuedTroops().ToString();
	}

	private void CalculateCost()
	{
		double food = CalcTotalResourceCost(CityManager.ResourceTypes.FOOD);
		double wood = CalcTotalResourceCost(CityManager.ResourceTypes.WOOD);
		double silver = CalcTotalResourceCost(CityManager.ResourceTypes.SILVER);
		double ore = CalcTotalResourceCost(CityManager.ResourceTypes.ORE);

		UIUtils.FormatResourceRequireLabel(mFoodValue, food, DB.CityResourceInfo.ResourceType.FOOD);
		UIUtils.FormatResourceRequireLabel(mWoodValue, wood, DB.CityResourceInfo.ResourceType.WOOD);
		UIUtils.FormatResourceRequireLabel(mSilverValue, silver, DB.CityResourceInfo.ResourceType.SILVER);
		UIUtils.FormatResourceRequireLabel(mOreValue, ore, DB.CityResourceInfo.ResourceType.ORE);

		double t = CalcHealTime();
		normalLabel.text = Utils.ConvertSecsToString(t);

		// The heal buttons need at least one troop selected, while the queue-all toggle only needs
		// a non-empty list, so it stays usable when every count is zero.
		instantBtn.isEnabled = normalBtn.isEnabled = (CalcTotalQueuedTroops() > 0);
		queueBtn.isEnabled = (healList.Count > 0);

		//Gold Cost
		itemHT.Clear();
		itemHT.Add("time", (int)t);
		Hashtable resHT = new Hashtable();
		resHT.Add(ItemBag.ItemType.food, food);
		resHT.Add(ItemBag.ItemType.wood, wood);
		resHT.Add(ItemBag.ItemType.silver, silver);
		resHT.Add(ItemBag.ItemType.ore, ore);
		itemHT.Add("resources", resHT);

		// This first pass includes the heal time, so it gives the gold for healing instantly with
		// any resources bought. It is shown on the instant button and later parsed back by
		// OnInstantHealPressed.
		int insGold = ItemBag.CalculateCost(itemHT);

		instantLabel.text = insGold.ToString();
		// Without the time entry, the same table prices only the resources, which is the gold
		// offered in the not-enough-resources popup. The lack tables are computed from this
		// resource-only form.
		itemHT.Remove("time");
		gold = ItemBag.CalculateCost(itemHT);
		m_lackRes = ItemBag.CalculateLackResources(itemHT);
		m_lackitem = ItemBag.CalculateLackItems(itemHT);
	}

	public void OnQueueAllBtnPressed()
	{
		if (OnQueueAllPressed != null)
		{
			OnQueueAllPressed();
		}
	}

	public void OnInstantHealPressed()
	{
		// The gold figure comes from the label text written by CalculateCost, so the confirmation
		// shows the cost as last displayed.
		int goldNum = int.Parse(instantLabel.text);
		string description = ScriptLocalization.GetWithPara("confirm_gold_spend_heal_instant_desc", new Dictionary<string, string>{{"num", goldNum.ToString()}});

		UIManager.inst.OpenPopup("GoldConsumePopup", new GoldConsumePopup.Parameter
			{
				confirmButtonClickEvent = () =>
				{
					HealInstan();
				},
				description = description,
				goldNum = goldNum
			});
	}

	void HealInstan()
	{
		// The instant heal targets the currently selected building, while the normal heal looks up
		// the hospital by type.
		long buildingID = BuildingController.mSelectedBuildingItem.mID;
		MessageHub.inst.GetPortByAction("City:healTroops").SendRequest(Utils.Hash(
			"city_id", CityManager.inst.GetCityID(),
			"building_id", buildingID.ToString(),
			"troops", CollectQueuedTroops(),
			"instant", true),
			(bool bSuccess, object data) =>
		{
			if (bSuccess)
			{
				UIManager.inst.ShowBasicToast("toast_heal_timer_complete");
			}
			else
			{

			}
			// The dialog is closed after a short delay whether or not the request succeeded.
			Utils.ExecuteInSecs(0.1f, ()=> 
			{
				UIManager.inst.CloseDlg();
			});
		},true);
	}

	Hashtable CollectQueuedTroops()
	{
		Hashtable ht = new Hashtable();
		foreach (var renderer in healList)
		{
			// Keyed by unit ID with the chosen healing count, including entries whose count is
			// zero.
			ht[renderer.ID] = renderer.healing;			
		}
		return ht;
	}

	public void OnHealPressed()
	{
		// Recalculating first makes the lack tables and gold match the current selection before a
		// path is chosen.
		CalculateCost();
		if (m_lackRes.Count > 0 || m_lackitem.Count > 0)
		{
			UIManager.inst.OpenPopup("BuildingResPopUp", new BuildingResPopUp.Parameter
			{
				lackItem = m_lackitem,
				lackRes = m_lackRes,
				requireRes = itemHT,
				action = Utils.XLAT("id_uppercase_instant_heal"),
				gold = gold,
				buyResourCallBack = SendHealRequire,
				title = ScriptLocalization.Get("heal_notenoughresource_title", false),
				content = ScriptLocalization.Get("heal_notenoughresource_description", false)
			});

		}
		else
		{
			// Nothing is missing, so the request goes out with gold left at its default of 0.
			SendHealRequire();
		}
	}

	void SendHealRequire(int gold = 0)
	{
		// Reached directly with gold 0 or as the resource popup's purchase callback; the player's
		// gold must cover the amount passed.
		if(PlayerData.inst.hostPlayer.Currency < gold)
		{
			string description = ScriptLocalization.Get("toast_gold_not_enough", false);
			UIManager.inst.toast.Show(description);
			return;
		}
		long buildingID = CityManager.inst.GetBuildingFromType("hospital").mID;
		MessageHub.inst.GetPortByAction("City:healTroops").SendRequest(Utils.Hash(
			"city_id", CityManager.inst.GetCityID(),
			"building_id", buildingID.ToString(),
			"troops", CollectQueuedTroops(),
			"gold", gold,
			"instant", false),
			(bool bSuccess, object data) =>
		{
			if (bSuccess)
			{
				
			}
			else
			{
				// Only a failed request closes the dialog here; on success the dialog stays open,
				// and HospitalHealDlg closes itself when a healing job is created.
				UIManager.inst.CloseDlg();
			}
		},true);
	}

	double CalcHealTime()
	{
		double time = 0;
		foreach (var renderer in healList)
		{
			Unit_StatisticsInfo uInfo = ConfigManager.inst.DB_Unit_Statistics.GetData(renderer.ID);
			// Each unit's raw time is its count times its Heal_Time. That value is adjusted
			// through the benefit calculator using the unit's own key, then summed. E.g. 10 troops
			// at 30 s give 300 s before benefits.
			time += ConfigManager.inst.DB_BenefitCalc.GetFinalData(renderer.healing * uInfo.Heal_Time, uInfo.HEAL_TIME_CAL_LEY);
		}
		return time;
	}

	long CalcTotalQueuedTroops()
	{
		long num = 0;
		foreach (var renderer in healList)
		{
			num += renderer.healing;
		}
		return num;
	}

	/// <summary>
	/// Computes the cost of one resource across all entries: each entry adds its healing count
	/// times that unit's per-troop cost, e.g. 10 troops at 5 food adds 50.
	/// </summary>
	double CalcTotalResourceCost(CityManager.ResourceTypes resType, string excludeTroop = null)
	{
		double num = 0;

		foreach (var renderer in healList)
		{
			switch (resType)
			{
			case CityManager.ResourceTypes.FOOD:
				num += renderer.healing * ConfigManager.inst.DB_Unit_Statistics.GetData(renderer.ID).Heal_Food_Benifit;
				break;
			case CityManager.ResourceTypes.WOOD:
				num += renderer.healing * ConfigManager.inst.DB_Unit_Statistics.GetData(renderer.ID).Heal_Wood_Benifit;
				break;
			case CityManager.ResourceTypes.SILVER:
				num += renderer.healing * ConfigManager.inst.DB_Unit_Statistics.GetData(renderer.ID).Heal_Silver_Benifit;
				break;
			case CityManager.ResourceTypes.ORE:
				num += renderer.healing * ConfigManager.inst.DB_Unit_Statistics.GetData(renderer.ID).Heal_Ore_Benifit;
				break;
			}
		}

		return num;
	}
}
