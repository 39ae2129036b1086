/*
 * A dialog that lists the hospital's wounded troops, lets the player pick how many of each to
 * heal, and shows hospital capacity. Init rebuilds the HealTroopInfo list from city data and, when
 * no heal is running, presets counts to what current resources can pay. FeedData then redraws the
 * rows, re-inits the action panel with the same list objects and draws the capacity bar. Row edits
 * change those shared objects, so the action panel only needs re-initialising. OnShow subscribes
 * to job, city and resource events that rebuild or refresh the view, and OnHide removes them
 * through Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DB;
using UI;

public class HospitalHealDlg : Dialog
{
	public new class Parameter : Dialog.DialogParameter
	{
	}

	public HealUnitRender renderTemplate;
	public UIScrollView scrollView;
	public UIGrid grid;
	public HealActionPanel actionPanel;
	public UILabel capacityLabel;
	public UISlider capacitySlider;
	public GameObject emptyMessage;

	List<HealTroopInfo> healList;
	List<HealUnitRender> renders;

	/// <summary>
	/// True makes the next OnQueueAllPressed switch to affordable amounts; false makes it select
	/// every wounded troop.
	/// </summary>
	bool isInQueueAllState = true;

	public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);
		Init();

		MessageHub.inst.GetPortByAction("job_complete").AddEvent(OnJobCompleted);
		DBManager.inst.DB_CityMap.onDataChanged += OnCityMapDataChange;
		DBManager.inst.DB_City.onDataChanged += OnCityDataChanged;
		JobManager.Instance.OnJobRemove += JobManager_Instance_OnJobRemove;
		JobManager.Instance.OnJobCreated += JobManager_Instance_OnJobCreated;
		CityManager.inst.onResourcesUpdated += OnResourcesUpdated;
	}

	private void OnResourcesUpdated(long food, long wood, long silver, long ore, long gold)
	{
		// Only the costs are refreshed; the selected counts are kept as they are.
		actionPanel.Init(healList, OnQueueAllPressed);
	}

	void OnCityDataChanged(long cityId)
	{
        if (cityId == PlayerData.inst.cityId)
        {
            Init();
        }
	}

	void JobManager_Instance_OnJobCreated (long jobId)
	{
		JobHandle job = JobManager.Instance.GetJob(jobId);
		if(job)
		{
			JobEvent type = job.GetJobEvent();
			if(type == JobEvent.JOB_HEALING_TROOPS)
			{
				UIManager.inst.CloseDlg();
			}
		}
	}

	void JobManager_Instance_OnJobRemove (long jobId)
	{
		JobHandle job = JobManager.Instance.GetJob(jobId);
		if (job)
		{
			JobEvent type = job.GetJobEvent();
			if (type == JobEvent.JOB_HEALING_TROOPS)
            {
                // Rebuilds the list; if the hospital no longer has a running timer, Init also
                // presets affordable counts.
                Init();
            }
		}
	}

	public override void OnHide (UIControler.UIParameter orgParam)
	{
		Dispose();
		base.OnHide (orgParam);
	}

	void Init()
	{
		InitHealList();
        CityManager.BuildingItem bi = CityManager.inst.GetBuildingWithActionTimer("hospital");
        // Presets apply only when idle. While a heal runs, the stored counts from city data are
        // shown and the queue-all state is left as it was.
        if (bi == null)
        {
            CalcCanHealAmount();
            isInQueueAllState = false;
        }
		FeedData();

	}

	void OnCityMapDataChange(CityMapData obj)
	{
		// Redraws from the existing list without re-reading city data, so the selected counts
		// survive.
		FeedData();
	}

	void OnJobCompleted(object result)
	{
		Hashtable data = result as Hashtable;
		int eventType = 0;
		// Only job completions tagged as healing trigger a rebuild; missing or non-numeric event
		// types are ignored.
		if (data != null && data.ContainsKey("event_type")
			&& int.TryParse(data["event_type"].ToString(), out eventType)
			&& eventType == (int)JobEvent.JOB_HEALING_TROOPS)
		{
			Init();
		}
	}

	void Dispose()
	{
        MessageHub.inst.GetPortByAction("job_complete").RemoveEvent(OnJobCompleted);
		DBManager.inst.DB_CityMap.onDataChanged -= OnCityMapDataChange;
		JobManager.Instance.OnJobRemove -= JobManager_Instance_OnJobRemove;
		JobManager.Instance.OnJobCreated -= JobManager_Instance_OnJobCreated;
		DBManager.inst.DB_City.onDataChanged -= OnCityDataChanged;
		CityManager.inst.onResourcesUpdated -= OnResourcesUpdated;
	}

	void FeedData()
    {
        DrawHealRenders();
        actionPanel.Init(healList, OnQueueAllPressed);
		// Must follow DrawHealRenders because it disables the freshly created rows.
		SwitchStatus();
		DrawDapcity();
    }

	void DrawDapcity()
	{
		long totalTroop = DBManager.inst.DB_City.Get(PlayerData.inst.cityId).hospitalTroops.totalTroopsCount;
		int baseVal = (int)DBManager.inst.DB_Local_Benefit.Get("prop_healing_capacity_base_value").total;
		int capacity = ConfigManager.inst.DB_BenefitCalc.GetFinalData(baseVal, "calc_healing_capacity");
		// The shown count is clamped to capacity, e.g. 1200 wounded with capacity 1000 shows
		// 1000/1000 and a full slider.
		if(totalTroop > capacity)
		{
			totalTroop = capacity;
		}
		capacityLabel.text = String.Format("{0}/{1}", totalTroop, capacity);
		capacitySlider.value = (float)totalTroop / capacity;
	}

	void InitHealList()
	{
		healList = new List<HealTroopInfo>();
        DB.CityData cData = DBManager.inst.DB_City.Get(PlayerData.inst.cityId);

        foreach (var kvp in cData.hospitalTroops.healingTroops)
        {
            // Troop types with no wounded are left out of the list.
            if (kvp.Value.totalCount > 0)
            {
                healList.Add(new HealTroopInfo(kvp.Key, (int)kvp.Value.totalCount, (int)kvp.Value.healingCount));
            }
        }
		// Higher tiers come first, and within a tier lower Priority values come first. E.g. tier 3
		// rows precede tier 1 rows.
		healList.Sort((HealTroopInfo x, HealTroopInfo y)=>
		              {
						  Unit_StatisticsInfo ux = ConfigManager.inst.DB_Unit_Statistics.GetData(x.ID);
						  Unit_StatisticsInfo uy = ConfigManager.inst.DB_Unit_Statistics.GetData(y.ID);
						  if(ux.Troop_Tier == uy.Troop_Tier)
						  {
							  return ux.Priority.CompareTo(uy.Priority);
						  }
					      return uy.Troop_Tier.CompareTo(ux.Troop_Tier);
		              });
	}

	void DrawHealRenders()
	{
		UIUtils.CleanGrid(grid);

		renders = new List<HealUnitRender>();

		scrollView.ResetPosition();
		for (int i = 0; i < healList.Count; i++)
		{
			// Each row is a clone of the template added under the grid; rows share the list's
			// HealTroopInfo objects.
			GameObject go = NGUITools.AddChild(grid.gameObject, renderTemplate.gameObject);
			go.SetActive(true);
			HealUnitRender unitRender = go.GetComponent<HealUnitRender>();
			unitRender.onValueChanged += OnUnitRenderCountChanged;
			unitRender.Init(healList[i]);
			renders.Add(unitRender);
		}

		// Layout is deferred to the end of the frame after the rows are added, and skipped if the
		// grid has been destroyed in the meantime.
		Utils.ExecuteAtTheEndOfFrame(delegate {
			if (grid != null){
				grid.Reposition();
			}
		});

		emptyMessage.SetActive(healList.Count == 0);
	}

    void SwitchStatus()
    {
		CityManager.BuildingItem bi = CityManager.inst.GetBuildingWithActionTimer("hospital");
		if (bi != null)
		{
			foreach (var item in renders)
			{
				item.IsEnable = false;
			}
		}
    }

	void OnUnitRenderCountChanged(HealUnitRender render)
	{
        actionPanel.Init(healList, OnQueueAllPressed);
	}

	public void OnQueueAllPressed()
	{
		// Toggles between two presets: select every wounded troop, or select what current
		// resources can pay.
		if (!isInQueueAllState)
		{
			CalcTotalHealAmount();
			isInQueueAllState = true;
		}
		else
		{
			CalcCanHealAmount();
			isInQueueAllState = false;
		}
		FeedData();
	}

	void CalcTotalHealAmount()
	{
		for (int i = 0; i < healList.Count; i++)
		{
            healList[i].healing = healList[i].total;
		}
	}

	void CalcCanHealAmount()
	{
        // Fills greedily in list order: each entry takes as many troops as the remaining resources
        // allow, also capped by the hospital's total for that unit. E.g. 100 food at 30 each with
        // 5 wounded gives 3 troops, leaving 10 food for later entries.
        DB.CityData cData = DBManager.inst.DB_City.Get(PlayerData.inst.cityId);
        long food = (long)cData.resources.GetCurrentResource(CityResourceInfo.ResourceType.FOOD);
        long wood = (long)cData.resources.GetCurrentResource(CityResourceInfo.ResourceType.WOOD);
        long ore = (long)cData.resources.GetCurrentResource(CityResourceInfo.ResourceType.ORE);
        long silver = (long)cData.resources.GetCurrentResource(CityResourceInfo.ResourceType.SILVER);

		for (int i = 0; i < healList.Count; i++)
		{
			string id = healList[i].ID;
			// A per-unit cost of 0 places no limit from that resource.
			int heal = (int)Mathf.Min(
                (int)cData.hospitalTroops.GetTotalCount(healList[i].ID),
				AffordableCount((int)food, ConfigManager.inst.DB_Unit_Statistics.GetData(id).Heal_Food_Benifit),
				AffordableCount((int)wood, ConfigManager.inst.DB_Unit_Statistics.GetData(id).Heal_Wood_Benifit),
				AffordableCount((int)ore, ConfigManager.inst.DB_Unit_Statistics.GetData(id).Heal_Ore_Benifit),
				AffordableCount((int)silver, ConfigManager.inst.DB_Unit_Statistics.GetData(id).Heal_Silver_Benifit));
			// Deducts what this entry uses, so later, lower-sorted entries only see the remainder.
			food -= (long)(heal * ConfigManager.inst.DB_Unit_Statistics.GetData(id).Heal_Food_Benifit);
			wood -= (long)(heal * ConfigManager.inst.DB_Unit_Statistics.GetData(id).Heal_Wood_Benifit);
			ore -= (long)(heal * ConfigManager.inst.DB_Unit_Statistics.GetData(id).Heal_Ore_Benifit);
			silver -= (long)(heal * ConfigManager.inst.DB_Unit_Statistics.GetData(id).Heal_Silver_Benifit);

			healList[i].healing = heal;
		}
	}

	private static int AffordableCount(int amount, int cost)
	{
		// Integer division rounds down, e.g. 95 food at 30 each affords 3.
		return cost == 0 ? int.MaxValue : amount / cost;
	}
}
