/*
 * Draws one list row for a wounded troop type. Init shows its icon, name, tier and total, and
 * binds a progress bar to the count chosen for healing. Moving the bar writes the new count
 * straight into the shared HealTroopInfo and then notifies onValueChanged, so the owner can
 * reprice.
 */
using UnityEngine;
using System;
using UI;

public class HealUnitRender : MonoBehaviour
{
	public Action<HealUnitRender> onValueChanged;

	public Icon unitIcon;
	public StandardProgressBar progressBar;
	public UILabel totalCountLabel;
	public UIButton disMissBtn;

	HealTroopInfo info;

	Unit_StatisticsInfo unit;

    public void Init(HealTroopInfo info)
    {
		this.info = info;
        unit = ConfigManager.inst.DB_Unit_Statistics.GetData(info.ID);
        progressBar.Init(info.healing, info.total);
        progressBar.onValueChanged += OnProgressBarValueChange;
        unitIcon.FeedData(new IconData(unit.Troop_ICON, new string[] { Utils.XLAT(unit.Troop_Name_LOC_ID), Utils.GetRomaNumeralsBelowTen(unit.Troop_Tier) }));
		totalCountLabel.text = "/" + info.total.ToString();
    }

	public bool IsEnable
	{
		set 
		{
			progressBar.Enabled(value);
			disMissBtn.isEnabled = value;
		}
	}

	public void Dispose()
	{
		unitIcon.Dispose();
	}

	public void OnDismissBtnClick()
	{
		DissmissHealTroopPopup popup = UIManager.inst.OpenPopup("DissmissHealTroopPopup", null) as DissmissHealTroopPopup;
		popup.Init(info);
	}

	public int CurrenCount{
		get{ 
			return progressBar.CurrentCount;
		}
	}

	void OnProgressBarValueChange(int count)
	{
		// Written before the callback, so listeners reading the shared list see the new count.
		info.healing = count;
		if (onValueChanged != null)
		{
			onValueChanged(this);
		}
	}
}
