/*
 * Shows the header of one alliance rally: the target slot, the leader, the member count, troops
 * against capacity, a countdown bar, and the reinforce and disband buttons. SetRally asks the
 * alliance war manager to load war details. Its callback draws everything through Refresh and then
 * subscribes to a per-second tick and to rally and march changes. Refresh picks the attack or
 * defense view by comparing alliances, and RefreshProgressBar runs on every tick to update the
 * countdown. Handlers are removed on a new rally id or through Clear. The IsDestroy flag stops
 * late callbacks from touching a destroyed object.
 */
using UnityEngine;
using DB;
using System.Collections.Generic;
using I2.Loc;
using UI;

public class AllianceRallyInfo : MonoBehaviour {
	public AllianceWar_TargetSlot slot;
	public UILabel leaderLabel;
	public UILabel leaderName;
	public UILabel numberLabel;
	public UILabel number;
	public UILabel troopsLabel;
	public UILabel troopsCount;
	public UIButton reinforceBt;
	public UIButton disband;
	/// <summary>
	/// Id of the rally being shown. SetRally compares against it, so passing the same id again does
	/// not reload anything.
	/// </summary>
	private long rally_id;

	public UIProgressBar progressBar;
	public UILabel progresslabel;

	public UISprite attakBg;
	public UISprite defenseBg;
	public void SetRally(long rally_id)
	{
		// Only a different id triggers a reload. With the same id the method returns without
		// refreshing, so later redraws must come from the events.
		if (this.rally_id != rally_id)
		{
			this.rally_id = rally_id;
			// Handlers are detached before loading and attached again only in GetWarDataCallBack
			// once data has arrived. Removing a handler that is not attached does nothing.
			RemoveEventHandler();
			RallyData rally = DBManager.inst.DB_Rally.Get(rally_id);
			// rally is used straight away, so the rally must already be in DB_Rally for this id.
			PlayerData.inst.allianceWarManager.LoadWarDetalData(rally_id,rally.ownerAllianceId,GetWarDataCallBack);
			
		}
	}

	/// <summary>
	/// Set in OnDestroy. Async callbacks and event handlers check it because they may run after
	/// Unity has destroyed this component.
	/// </summary>
	bool IsDestroy { get; set; }
	void OnDestroy()
	{
		IsDestroy = true;
	}
		
	private void GetWarDataCallBack(long rally_id)
	{
		// The war data load can finish after the panel is gone. Returning here also keeps handlers
		// from being attached to a dead object.
		if (IsDestroy) return;

		Refresh();
		AddEventHandler();
	}

	private void RefreshLabelInfo()
	{
		// Both branches use the same troops label key; only the leader and members captions differ
		// between defense and attack.
		if (IsDefense()) {
			leaderLabel.text = ScriptLocalization.Get ("war_rally_defense_leader_name");
			numberLabel.text = ScriptLocalization.Get ("war_rally_defense_members_name");
			troopsLabel.text = ScriptLocalization.Get ("war_rally_troops_name");
		} else {
			leaderLabel.text = ScriptLocalization.Get ("war_rally_war_leader_name");
			numberLabel.text = ScriptLocalization.Get ("war_rally_war_members_name");
			troopsLabel.text = ScriptLocalization.Get ("war_rally_troops_name");
		}
	}
	private bool IsDefense()
	{
		RallyData rallyData = DBManager.inst.DB_Rally.Get (rally_id);
		// Defense means the rally belongs to another alliance, so this player's side is the
		// target. A rally of the player's own alliance is shown as an attack.
		return rallyData.ownerAllianceId != PlayerData.inst.allianceData.allianceId;
	}
	private void Refresh()
	{
		RallyData rallyData = DBManager.inst.DB_Rally.Get (rally_id);
		if (rallyData == null) return;
		string ownerName = string.Empty;
		UserData owner = null;
		AllianceData ownerAlliance = null;
		List<MarchData> marchList = new List<MarchData> ();
		long currentCount = 0;
		long maxCount = 0;
		// Both buttons start hidden on each refresh and are turned back on below only for the
		// roles allowed to use them.
		NGUITools.SetActive (reinforceBt.gameObject, false);
		NGUITools.SetActive (disband.gameObject, false);
		switch (rallyData.type) {
		case RallyData.RallyType.TYPE_RALLY_PVP:
			// A PVP rally with no target city is aimed at an alliance fortress, so the slot shows
			// the fortress instead of a city.
			if (rallyData.targetCityId == 0) {
				if (rallyData != null) {
					AllianceFortressData fortress = DBManager.inst.DB_AllianceFortress.Get (rallyData.fortressId);
					if (fortress != null)
						slot.SetFortress (fortress.fortressId);
				}
			} else {
				slot.SetCity (rallyData.targetCityId);
			}
			break;
		case RallyData.RallyType.TYPE_RALLY_GVE:
			slot.SetBoss (rallyData.rallyId);
			break;
		default:
			break;
		}
		// Moves the slot and its children to the NGUI layer, then sets its layerIndex to the small
		// viewport layer.
		Utils.SetLayer(slot.gameObject, LayerMask.NameToLayer("NGUI"));
		slot.layerIndex = LayerMask.NameToLayer("SmallViewport");
		AllianceWarManager.WarData warData = PlayerData.inst.allianceWarManager.GetData(rallyData.rallyId);
		// If no war data is cached yet, a load is requested with SetRally as its callback.
		// Meanwhile both capacities below fall back to 0.
		if (warData == null)
		{
			PlayerData.inst.allianceWarManager.LoadData (rally_id,SetRally);
		}
		NGUITools.SetActive (attakBg.gameObject, false);
		NGUITools.SetActive (defenseBg.gameObject, false);
		// Defense view: the leader is the target player or fortress, and members are the
		// reinforcement marches sent to that target.
		if (IsDefense ()) {//参战
			owner = DBManager.inst.DB_User.Get (rallyData.targetUid);
			ownerAlliance = DBManager.inst.DB_Alliance.Get (rallyData.targetAllianceId);
			if (rallyData.targetUid > 0) {
				marchList = DBManager.inst.DB_March.GetReinforceByUid (rallyData.targetUid);//获取支援
			} else if (rallyData.fortressId > 0) {
				marchList = AllianceBuildUtils.GetMarchsByFortressID(rallyData.fortressId);
			}
			number.text = marchList.Count.ToString ();
			maxCount = warData != null ? warData.defenseCapacity : 0;
			// Reinforce is offered when IsTargetUserBeReinforced reports false for the target, and
			// never to the defended player themselves.
			bool isBeReinforced = DBManager.inst.DB_March.IsTargetUserBeReinforced (rallyData.targetUid);
			NGUITools.SetActive (reinforceBt.gameObject, !isBeReinforced);
			if (rallyData.targetUid == PlayerData.inst.uid) {
				NGUITools.SetActive (reinforceBt.gameObject, false);
			}
			NGUITools.SetActive (defenseBg.gameObject, true);
			if(rallyData.targetUid!=0)
			{
				if (ownerAlliance != null) {
					// The alliance acronym is put in square brackets before the name, e.g. "[ABC]
					// Name".
					ownerName = "[" + ownerAlliance.allianceAcronym + "] " + owner.userName;
				} else {
					ownerName = owner.userName;
				}
			}
			else if (rallyData.fortressId > 0)//据点
			{
				AllianceFortressData fortressData = DBManager.inst.DB_AllianceFortress.Get(rallyData.fortressId);
				// A fortress owner is looked up only when marches are stationed there. If one is
				// found, the owner's name below replaces the fortress name.
				if(marchList.Count>0)
				{
					long ownerId = AllianceBuildUtils.GetFortressOwner(rallyData.fortressId);
					owner = DBManager.inst.DB_User.Get(ownerId);
				}
				if(fortressData!=null)
				{
					if (ownerAlliance != null) {
						ownerName = "[" + ownerAlliance.allianceAcronym + "] " + GetFortressName(rallyData.fortressId) ;
					} else {
						ownerName = GetFortressName(rallyData.fortressId) ;
					}
				}
				if(owner!=null)
				{
					if (ownerAlliance != null) {
						ownerName = "[" + ownerAlliance.allianceAcronym + "] " + owner.userName;
					} else {
						ownerName = owner.userName;
					}
				}
			}
		} else {
			// Attack view: the leader is the rally owner, members are the joined slots, and troops
			// are summed from their marches.
			owner = DBManager.inst.DB_User.Get (rallyData.ownerUid);
			ownerAlliance = DBManager.inst.DB_Alliance.Get (rallyData.ownerAllianceId);
			if (ownerAlliance != null) {
				ownerName = "[" + ownerAlliance.allianceAcronym + "] " + owner.userName;
			} else {
				ownerName = owner.userName;
			}


			number.text = rallyData.slotsInfo_joined.Count.ToString ();
			maxCount = warData != null ? warData.rallyCapacity : 0;
			currentCount = GetTotalMarchCountByRallyId ();

			NGUITools.SetActive (disband.gameObject, true);
			NGUITools.SetActive (reinforceBt.gameObject, false);
			// Only the rally owner keeps the disband button.
			if (rallyData.ownerUid != PlayerData.inst.uid) {
				NGUITools.SetActive (disband.gameObject, false);
			}
			NGUITools.SetActive (attakBg.gameObject, true);
		}
		// In the attack view marchList stays empty, so this loop adds troops only in the defense
		// view. It skips marches owned by the rally owner.
		if (marchList != null && currentCount == 0) {
			for (int i = 0; i < marchList.Count; i++) {
				MarchData march = marchList [i];
				if (march.ownerUid == rallyData.ownerUid)
					continue;
				currentCount += march.troopsInfo.totalCount;
			}
		}
		if (IsDefense ()) {
			// Reinforce stays available while the defense is below capacity, e.g. 30000 of 50000.
			// At or above capacity it is hidden.
			if (currentCount < maxCount) {
				if (rallyData.targetUid > 0) {
					bool beReinforced = DBManager.inst.DB_March.IsTargetUserBeReinforced (rallyData.targetUid);
					NGUITools.SetActive (reinforceBt.gameObject, !beReinforced);
					if (rallyData.targetUid == PlayerData.inst.uid) {
						NGUITools.SetActive (reinforceBt.gameObject, false);
					}
				}
			} else {
				NGUITools.SetActive (reinforceBt.gameObject, false);
				// maxCount is 0 when war data is missing. A fortress rally with 0 capacity still
				// shows the button, while a player target with 0 capacity hides it.
				if (maxCount == 0 && rallyData.fortressId > 0) {
					NGUITools.SetActive (reinforceBt.gameObject, true);
				}
			}
		}
		// Shown as current/max, with each side formatted by Utils.FormatThousands.
		troopsCount.text = Utils.FormatThousands (currentCount.ToString ()) + "/" + Utils.FormatThousands (maxCount.ToString ());
		leaderName.text = ownerName;		
		RefreshLabelInfo ();
		RefreshProgressBar ();
	}

	/// <summary>
	/// Starts from the LocalName of the first configured alliance building and switches to the
	/// fortress's own Name when that is set. fortressData must exist for this id.
	/// </summary>
	private string GetFortressName(int fortressId){
		string fortressName = string.Empty;
		List<AllianceBuildingStaticInfo> buildingList = ConfigManager.inst.DB_AllianceBuildings.GetTotalBuildings();
		for(int i=0;i<buildingList.Count;i++)
		{
			AllianceBuildingStaticInfo build = buildingList[i];
			fortressName = build.LocalName;
			break;
		}
		AllianceFortressData fortressData = DBManager.inst.DB_AllianceFortress.Get(fortressId);

		if(!string.IsNullOrEmpty(fortressData.Name))
		{
			fortressName = fortressData.Name;
		}

		return fortressName;
	}

	private bool HadMarchInRally(List<MarchData> marchList)
	{
		var e = marchList.GetEnumerator ();
		while (e.MoveNext ()) {
			if (e.Current.ownerUid == PlayerData.inst.hostPlayer.uid) {
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// 获取rally的总部队数
	/// </summary>
	/// <returns>The total march count by rally identifier.</returns>
	public int GetTotalMarchCountByRallyId()
	{
		int count  = 0;
		RallyData rallyData = DBManager.inst.DB_Rally.Get (rally_id);
		if (rallyData != null)
		{
			foreach(var data in rallyData.slotsInfo_joined.Values)
			{
				// Slots with marchId 0 or less, or whose march is not in DB_March, add nothing.
				// With no rally the total is 0.
				if(data.marchId>0)
				{
					MarchData marchData  = DBManager.inst.DB_March.Get(data.marchId);
					if(marchData !=null){
						count += marchData.troopsInfo.totalCount;
					}
				}
			}
		}
		return count;
	}
	void RefreshProgressBar()
	{
		RallyData rallyData = DBManager.inst.DB_Rally.Get (rally_id);
		if (rallyData == null) return;
		switch (rallyData.state)
		{
		case RallyData.RallyState.waitRallying:
			// Seconds left until rallying ends, clamped at 0 so the bar does not pass full.
			int leftTime = rallyData.waitTimeDuration.endTime - Oscillator.Instance.ServerTime.ServerTimestamp;
			if (leftTime < 0)
				leftTime = 0;
			// E.g. leftTime 30 with oneOverTimeDuration 0.01 gives 1 - 0.3 = 0.7.
			progressBar.value = 1 - leftTime * rallyData.waitTimeDuration.oneOverTimeDuration;
			progresslabel.text = ScriptLocalization.Get("war_rally_rallying") + " "+Utils.FormatTime(leftTime, false);
			break;
		case RallyData.RallyState.waitAttacking:
			progressBar.value = 1;
			progresslabel.text = ScriptLocalization.Get("war_rally_uppercase_rallied");
			break;
		case RallyData.RallyState.attacking:
			MarchData marchData = DBManager.inst.DB_March.Get(rallyData.rallyMarchId);
			if (marchData != null)
			{
				JobHandle job = JobManager.Instance.GetJob(marchData.jobId);
				if (job != null)
				{
					leftTime = job.LeftTime();
					// The bar fills with the elapsed share: 20 s left of an 80 s job gives 1 -
					// 0.25 = 0.75. The float casts avoid integer division.
					float progress = (float)leftTime / (float)job.Duration();
					progress = 1 - progress;
					progressBar.value = progress;
					progresslabel.text = ScriptLocalization.Get("war_rally_marching")+" " + Utils.FormatTime(leftTime, false);
				}
				else
				{
					// Without a job the march is shown as already rallied.
					progressBar.value = 1;
					progresslabel.text = ScriptLocalization.Get("war_rally_uppercase_rallied");
				}
			}
			break;
		case RallyData.RallyState.done:
			progressBar.value = 1;
			progresslabel.text = ScriptLocalization.Get("war_rally_uppercase_rallied");
			// A finished rally no longer offers disband.
			NGUITools.SetActive (disband.gameObject, false);
			break;
		}
	}

	public void Clear()
	{
		// Only detaches the handlers; the widgets keep their current content.
		RemoveEventHandler();
	}

	#region event
	void AddEventHandler()
	{
		// Each += adds another subscription, so the removal in SetRally and Clear keeps these from
		// stacking across reloads.
		Oscillator.Instance.secondEvent += Process;
		DBManager.inst.DB_Rally.onRallyDataChanged += RallyDataChanged;
		DBManager.inst.DB_March.onDataChanged+=OnMarchDataChanged;
	}

	void RallyDataChanged(long rallyId)
	{
		// The rally event fires for every rally; only this rally triggers a redraw.
		if (rallyId == rally_id)
		{
			Refresh();
		}
	}

	/// <summary>
	/// Any march change redraws, because defense totals and the reinforce state depend on marches
	/// outside this rally's slots.
	/// </summary>
	void OnMarchDataChanged(long marchId){
		if(IsDestroy){
			RemoveEventHandler ();
			return;
		}
		Refresh();
	}

	void Process(int time)
	{
		// The tick value is ignored; only the countdown bar is redrawn each time.
		if(IsDestroy){
			RemoveEventHandler ();
			return;
		}
		RefreshProgressBar();
	}

	void RemoveEventHandler()
	{
		Oscillator.Instance.secondEvent -= Process;
		DBManager.inst.DB_Rally.onRallyDataChanged -= RallyDataChanged;
		DBManager.inst.DB_March.onDataChanged -= OnMarchDataChanged;
	}

	#endregion
    /// <summary>
    /// 取消集合.
    /// </summary>
    public void OnCancelRallyClick()
    {
        // Disbanding happens only after confirmation. The right button calls CancelRally for this
        // id and returns to the previous dialog.
        UIManager.inst.OpenPopup("DoubleButtonPopup", new DoubleButtonPopup.Parameter()
        {
            title = ScriptLocalization.Get("id_uppercase_confirm"),
            description = ScriptLocalization.Get("war_rally_disband_confirmation"),
            leftButtonClickEvent = null,
            rightButtonClickEvent = () =>
            {
                GameEngine.Instance.marchSystem.CancelRally(rally_id);
                UIManager.inst.BackToPreDlg();
            }
        });
    }

	public void OnReinforceHandler()
	{
		RallyData rallydata = DBManager.inst.DB_Rally.Get (rally_id);
		// The rally is gone, so the dialog is closed instead of opening a march.
		if (rallydata == null) {
			UIManager.inst.CloseDlg ();
			return;
		}
		CityData target = DBManager.inst.DB_City.Get (rallydata.targetCityId);
		AllianceFortressData fortressData = DBManager.inst.DB_AllianceFortress.Get (rallydata.fortressId);
		MarchAllocDlg.MarchType _marchType = MarchAllocDlg.MarchType.reinforce;
		// A fortress rally switches to the fortress reinforce march type.
		if(rallydata.fortressId >0){
			_marchType = MarchAllocDlg.MarchType.fortressReinforce;
		}
		Coordinate coord = Coordinate.zero;
		long cityID = 0;
		long uid = 0;
		if (target != null) {//拉去的是玩家
			coord = target.cityLocation;
			cityID = target.cityId;
			uid = rallydata.targetUid;
		}
		// The fortress location replaces the city location when both exist. For a fortress alone,
		// uid and cityID stay 0.
		if (fortressData != null) 
		{
			coord = fortressData.Location;
		}
		UIManager.inst.OpenDlg ("MarchAllocDlg_Dragon", new MarchAllocDlg.Parameter(){
			marchType = _marchType,
			location = coord,
			targetUid = uid,
			targetCityId = cityID,
		});
	}
}
