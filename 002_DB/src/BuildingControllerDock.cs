/*
 * Dock building that, when the in-app store is enabled, shows one of two hints. The activate hint
 * shows while the month card is expired; the collect hint shows while it is active and today's
 * award has not been taken. Month-card changes for the current player redraw the hints, and
 * selecting the building opens the month card popup.
 */
using UnityEngine;

public class BuildingControllerDock : BuildingControllerNew
{
	public GameObject activehint;
	public GameObject collecthint;

	private void Start()
	{
		if (Utils.IsIAPStoreEnabled)
		{
			onBuildingSelected += OnBuildingSelected;

			CheckState();
			DB.DBManager.inst.DB_MonthCard.onDataUpdated += OnDBChanged;
		}
		else
		{
			// With the store disabled, both hints stay hidden and no handlers are attached.
			activehint.SetActive(false);
			collecthint.SetActive(false);
		}
	}

	private void OnDestroy()
	{
		DB.DBManager.inst.DB_MonthCard.onDataUpdated -= OnDBChanged;
	}

	/// <summary>
	/// 如果月卡数据有变化要重新绘制UI
	/// </summary>
	private void OnDBChanged(long uid)
	{
		if (uid == PlayerData.inst.uid)
		{
			CheckState();
		}
	}

	/// <summary>
	/// 检查自己是否提示是否需要显示月卡
	/// </summary>
	void CheckState()
	{
		// Both hints are hidden first, so at most one ends up visible.
		activehint.SetActive(false);
		collecthint.SetActive(false);
		DB.MonthCardData data = DB.DBManager.inst.DB_MonthCard.Get(PlayerData.inst.uid);
		bool isactived = NetServerTime.inst.UpdateTime < data.expiration_date;
		if (isactived)
		{
			bool iscollected = NetServerTime.inst.IsToday(data.last_award_time);
			collecthint.SetActive(!iscollected);
		}
		else
		{
			activehint.SetActive(true);
		}
	}

	/// <summary>
	/// 建筑选择事件的回调
	/// </summary>
	private void OnBuildingSelected(
	bool canMove, bool canDeconstruct, bool canUpgrade, bool canTrainTroops, bool canPVEFight,
	bool canResearch, bool canHospital, bool canRally, bool canReinforce, bool canTrade, bool canHero, bool canWatchtower,
            bool canDefense, bool isParadeGround)
	{
		AudioManager.Instance.StopAndPlaySound("sfx_city_click_signin_rewards");

		UI.UIManager.inst.OpenPopup("MonthCardPopup", null);
	}
}
