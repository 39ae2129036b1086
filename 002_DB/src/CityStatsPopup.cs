/*
 * Popup that lists the city's production buildings for one resource per button-bar tab (farm,
 * lumber mill, mine, house) and shows summed production breakdowns. OnOpen sets up the row pool
 * and tab handler once per opening and selects the first tab, and each tab change rebuilds the
 * rows and totals in UpdateUI. GetData fills data2Building with a fresh ResouceGenSpeedData per
 * building, and both the rows and the totals read from that dictionary. OnClose returns the rows
 * to the pool and resets the init flag, so the next opening sets everything up again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Database;
using UI;
using I2.Loc;

public class CityStatsPopup : UI.Popup
{
	public UILabel title;

	public UIScrollView scrollView;
	public UIGrid grid;
	public CityResouceBuildingItem itemPrefab;
    public UISprite bacgkround;
	public UIButtonBar buttonBar;

	public GameObject itemRoot;
	
	private GameObjectPool pools = new GameObjectPool();

	private bool init;

	private List<CityResouceBuildingItem> items = new List<CityResouceBuildingItem>();
	private Dictionary<CityManager.BuildingItem, ResouceGenSpeedData> data2Building = new Dictionary<CityManager.BuildingItem, ResouceGenSpeedData>();

	public UILabel baseValueLabel;
	public UILabel benefitValueLabel;
	public UILabel upkeepValueLabel;

    //贵族
    public UILabel vipValueLabel;
    public UILabel researchValueLabel;
    public UILabel telentValueLabel;
    public UILabel itemValueLabel;

    //fortress
    public UILabel equipValueLabel;
    public UILabel fortressValueLabel;

    /// <summary>
    /// Background height read at open time; the resized background never goes below it.
    /// </summary>
    private int minSize;

	public GameObject upkeepGo;

	public UITable tabel;
	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);
		Init();
        minSize = bacgkround.height;
		buttonBar.SelectedIndex = 0;
	}

	private void Init()
	{
		if (!init)
		{
			init = true;
			pools.Initialize(itemPrefab.gameObject, itemRoot);

			buttonBar.OnSelectedHandler = OnButtonBarChangeHandler;
		}
	}

	private void OnButtonBarChangeHandler(int index)
	{
		UpdateUI();
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);
		Clear();
		// Makes Init run again on the next open, since the pool is cleared below.
		init = false;
		pools.Clear();
	}
		
	public void OnCloseHandler()
	{
		UIManager.inst.ClosePopup(ID, null);
	}

	private void UpdateUI()
	{
		title.text = ScriptLocalization.Get("city_stats_uppercase_title", false);
		Clear();

        // Background and scroll view stay hidden while rows are rebuilt; the background comes back
        // only when the tab has at least one building.
        bacgkround.gameObject.SetActive(false);
		List<CityManager.BuildingItem> bs = GetData();
       

        scrollView.gameObject.SetActive(false);
		if (bs != null)
		{
			for (int i = 0; i < bs.Count; i++) 
			{
				CityResouceBuildingItem item = GetItem();
				// Relies on GetData having just filled data2Building for exactly these items.
				item.SetData(bs[i], data2Building[bs[i]]);
				items.Add(item);
			}
		}
        scrollView.gameObject.SetActive(true);
		grid.repositionNow = true;
		grid.Reposition();
		double baseValue = 0;
		double benefitValue = 0;
        double vipValue = 0;
        double researchValue = 0;
        double telentValue = 0;
        double itemValue = 0;
        double equipValue = 0;
        double fortressValue = 0;

        
        // Totals are sums of per-building values that were each rounded to whole units per hour.
        foreach (var d in data2Building.Values)
		{
			if (d != null)
            {
                baseValue += d.BaseSpeedInHour;
                benefitValue += d.TotalBenefitSpeedInHour;
                vipValue += d.VipGenerateSpeedInHour;
                researchValue += d.ResearchGenerateSpeedInHour;
                telentValue += d.TelentGenerateSpeedInHour;
                itemValue += d.ItemGenerateSpeedInHour;
                equipValue += d.EquipmentBenefitInHour;
                fortressValue += d.FortressBenefittInHour;
			}
		}

		baseValueLabel.text = baseValue.ToString() + "/h";
		benefitValueLabel.text = benefitValue.ToString() + "/h";
        vipValueLabel.text = vipValue.ToString() + "/h";
        researchValueLabel.text = researchValue.ToString() + "/h";
        telentValueLabel.text = telentValue.ToString() + "/h";
        itemValueLabel.text = itemValue.ToString() + "/h";
        // Upkeep is city-wide, not summed from buildings, and is shown in red; its row is visible
        // only on the farm tab.
        upkeepValueLabel.text = "[ff0000]" + CityManager.inst.CityUpKeep.ToString() + "[-]/h";
        equipValueLabel.text = equipValue.ToString() + "/h";
        fortressValueLabel.text = fortressValue.ToString() + "/h";


        if (bs != null && bs.Count > 0)
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(grid.transform, true);
            // Grid bounds plus 20 pixels of padding, with minSize as the floor: bounds of 500 give
            // 520, while 100 with a minSize of 300 gives 300.
            bacgkround.height = Math.Max((int)(b.size.y) + 20, minSize );
            bacgkround.gameObject.SetActive(true);
        }

		tabel.repositionNow = true;
		tabel.Reposition();
		scrollView.ResetPosition();
	}

	private CityResouceBuildingItem GetItem()
	{
		var go = pools.AddChild(grid.gameObject);
		go.SetActive(true);
		var item = go.GetComponent<CityResouceBuildingItem>();

		return item;
	}

	void HideUpKeep()
	{

		NGUITools.SetActive(upkeepGo, false);
	}

	void ShowUpKeep()
	{
		NGUITools.SetActive(upkeepGo, true);
	}

	private List<CityManager.BuildingItem> GetData()
	{
		// Upkeep is hidden by default, so only case 0 (farm) shows it; an index outside 0 to 3
		// leaves buildings null.
		HideUpKeep();

		List<CityManager.BuildingItem> buildings = null;
		switch (buttonBar.SelectedIndex)
		{
			case 0:
				buildings = CityManager.inst.GetBuildingsByType("farm");
				ShowUpKeep();
                break;
			case 1:
				buildings = CityManager.inst.GetBuildingsByType("lumber_mill");
				break;
			case 2:
				buildings = CityManager.inst.GetBuildingsByType("mine");
				break;
			case 3:
				buildings = CityManager.inst.GetBuildingsByType("house");
				break;
		}
		if (buildings != null)
		{
			// An ascending sort by level followed by Reverse puts the highest level first;
			// buildings of equal level also end up in reverse order.
			buildings.Sort(Comparte);
			buildings.Reverse();
			data2Building.Clear();
			for (int i = 0; i < buildings.Count; i++)
			{
				ResouceGenSpeedData data = new ResouceGenSpeedData();
				data.SetData(buildings[i]);
				// Entries are keyed by item reference; Add throws if the same item appears twice
				// in the list.
				data2Building.Add(buildings[i], data);
			}
		}
		return buildings;
	}

    private int Comparte(CityManager.BuildingItem a, CityManager.BuildingItem b)
    {
        
        // Orders by level, lowest first.
        return a.mLevel.CompareTo(b.mLevel);
    }


	private void Clear()
	{
		for (int i = 0; i < items.Count; i++) 
		{
			// Each row unsubscribes from city map updates before it goes back to the pool.
			items[i].Clear();
			pools.Release(items[i].gameObject);
		}
		items.Clear();
	}
};
