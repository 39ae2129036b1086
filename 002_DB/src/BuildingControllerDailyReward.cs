/*
 * Daily reward building that shows a chest while a daily-activity chest is ready to open,
 * rechecking whenever the current player's user data changes. Selecting it plays a sound and asks
 * the server to refresh daily quests. The daily activities dialog opens from the response
 * callback.
 */
using UnityEngine;

public class BuildingControllerDailyReward : BuildingControllerNew
{
	public GameObject chest;

	private void Start()
	{
		onBuildingSelected += OnBuildingSelected;
		DB.DBManager.inst.DB_User.onDataChanged += OnUseDataChange;

		NGUITools.SetActive(chest, DB.DBManager.inst.DB_DailyActives.HadReadyOpenChest());
	}

	private void OnDestroy()
	{
		DB.DBManager.inst.DB_User.onDataChanged -= OnUseDataChange;
	}

	private void OnUseDataChange(long uid)
	{
		// Changes for other users are ignored.
		if (uid != PlayerData.inst.uid)
		{
			return;
		}

		NGUITools.SetActive(chest, DB.DBManager.inst.DB_DailyActives.HadReadyOpenChest());
	}

	public override void AddActionButton(ref System.Collections.Generic.List<CityCircleBtnPara> ftl)
	{
		base.AddActionButton(ref ftl);
	}

	public void OnIconClickHandler()
	{
		AudioManager.Instance.PlaySound("sfx_city_click_tavern");

		RequestManager.inst.SendRequest("Quest:refreshDailyQuest", null, (bool arg1, object arg2) =>
		{
			// The dialog opens in the callback whatever the response's result flag is.
			UI.UIManager.inst.OpenDlg("DailyActivy/DailyActiviesDlg", null, true, true, true);
		}, true);
	}

	private void OnBuildingSelected(
	bool CanMove, bool CanDeconstruct, bool CanUpgrade, bool CanTrainTroops, bool CanPVEFight,
	bool CanResearch, bool CanHospital, bool CanRally, bool CanReinforce, bool CanTrade, bool CanHero, bool CanWatchtower,
            bool CanDefense, bool IsParadeGround)
	{
		OnIconClickHandler();
	}
}
