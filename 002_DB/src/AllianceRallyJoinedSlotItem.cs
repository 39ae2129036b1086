/*
 * Draws one joined march in a rally list: the owner's portrait and name, the troop count, marching
 * progress or an arrival tip, dragon details and a speed-up button. SetData fills it from DB_March
 * and DB_Rally. Refresh re-runs only the progress part, which the container calls every second.
 * Tapping an occupied slot toggles an expanded view whose background height is measured a moment
 * later. Tapping an empty slot (march_id 0 or less) shows a toast instead. RecallMarch and
 * Speeduphandler act on the march according to the player's role in the rally.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
public class AllianceRallyJoinedSlotItem : MonoBehaviour {
	public UITexture playerIcon;
	public UILabel playerName;
	public UILabel troopsCount;
	public UIProgressBar progressBar;
	public UILabel progressLabel;
	public UIButton speedUpBt;
	public UILabel tip;
	public GameObject OpenContent;
	public GameObject dragonContent;
	public UISprite openBg;
	public UISprite normalBg;
	public DragonUIInfo dragonInfo;
	public MarchTroopsUIInfo marchInfo;
	public UITable childContainer;
	public UIButton disband;

	/// <summary>
	/// A value of 0 or less marks an empty or locked slot, and OnClickHandler branches on it.
	/// </summary>
	long march_id;
	public long rally_id;
	bool isOpen = false;
	public System.Action OnOpenCallBackDelegate;
	List<AllianceRallyTroopItem> troopItems = new List<AllianceRallyTroopItem> ();
	/// <summary>
	/// True until the first expanded height is measured. The first measurement uses different
	/// padding than later ones.
	/// </summary>
	bool fistTime = true;
	/// <summary>
	/// While true, tapping an empty slot only shows a lock toast. It starts locked.
	/// </summary>
	public bool isLock = true;

	public void SetData(long march_id, long rally_id)
	{
		this.march_id = march_id;
		this.rally_id = rally_id;
		// Unlike RefreshUI, SetData does not check march or rally for null, so both must exist.
		MarchData marchData = DBManager.inst.DB_March.Get (march_id);
		RallyData rallyData = DBManager.inst.DB_Rally.Get (rally_id);
		JobHandle job = JobManager.Instance.GetJob (marchData.jobId);

		troopsCount.text = marchData.troopsInfo.totalCount.ToString ();
		var _owner = DBManager.inst.DB_User.Get (marchData.ownerUid);
		if (_owner != null) {
			playerName.text = _owner.userName;

			string iconPath = UserData.GetPortraitIconPath (_owner.portrait);
			BuilderFactory.Instance.HandyBuild (playerIcon, iconPath, null);
		}

		RefreshUI ();
		RefreshTroops ();
		RefreshDragon ();

		NGUITools.SetActive (disband.gameObject, false);
		childContainer.repositionNow = true;
		childContainer.Reposition ();

		NGUITools.SetActive(speedUpBt.gameObject,false);
		// Same speed-up rule as in RefreshUI: attack rallies show it to joined players, and
		// defense shows it to the march owner or the defended player.
		if(marchData.state == MarchData.MarchState.marching)
		{
			if(!rallyData.IsDefense())
			{
				NGUITools.SetActive(speedUpBt.gameObject,rallyData.isJoined);
			}
			else{
				if(marchData.ownerUid == PlayerData.inst.uid||rallyData.targetUid == PlayerData.inst.uid)
				{
					NGUITools.SetActive(speedUpBt.gameObject,true);
				}
			}
		}
	}

	private void RefreshUI()
	{
		MarchData marchData = DBManager.inst.DB_March.Get (march_id);
		RallyData rallyData = DBManager.inst.DB_Rally.Get (rally_id);
		if (marchData == null||rallyData == null) return;
		JobHandle job = JobManager.Instance.GetJob (marchData.jobId);
		NGUITools.SetActive (speedUpBt.gameObject, false);
		if (marchData.state == MarchData.MarchState.marching) {
			if(!rallyData.IsDefense()){
				NGUITools.SetActive (speedUpBt.gameObject, rallyData.isJoined);
			}else{
				if(marchData.ownerUid == PlayerData.inst.uid||rallyData.targetUid == PlayerData.inst.uid){
					NGUITools.SetActive (speedUpBt.gameObject, true);
				}
			}
			// The bar is updated only while a job is running and unfinished.
			if (job != null && !job.IsFinished ()) {
				NGUITools.SetActive (progressBar.gameObject, true);
				NGUITools.SetActive (tip.gameObject, false);
				// E.g. 45 s left of 60 gives 1 - 0.75 = 0.25 filled.
				float progress = (float)job.LeftTime () / (float)job.Duration ();
				progress = 1 - progress;
				progressBar.value = progress;
				string temp = string.Empty;
				if(!rallyData.IsDefense()){
					temp = ScriptLocalization.Get ("id_rally_marching");
				}else{
					temp = ScriptLocalization.Get ("id_reinforce_marching");
				}
				progressLabel.text = temp + " " + Utils.FormatTime (job.LeftTime (), false);
			}

		} else {
			NGUITools.SetActive (progressBar.gameObject, false);
			NGUITools.SetActive (tip.gameObject, true);
			if(!rallyData.IsDefense()){
				tip.text = ScriptLocalization.Get ("id_rally_arrived");
			}else{
				tip.text = ScriptLocalization.Get ("war_rally_uppercase_reinforced");
			}
		}
	}
	/// <summary>
	/// 这个点击拿到的是空位
	/// </summary>
	public void OnClickHandler()
	{
		if (march_id <= 0) {//这个点击拿到的是空位
			RallyData data = DBManager.inst.DB_Rally.Get (rally_id);
			// A locked slot gives the generic lock toast, or the max-slots toast for a GVE rally.
			if (isLock) {
				string tip = ScriptLocalization.Get ("toast_rally_slot_lock_tip");
				if (data != null && data.type == RallyData.RallyType.TYPE_RALLY_GVE) {
					tip = ScriptLocalization.Get ("toast_gve_rally_max_slots");
				}
				UIManager.inst.toast.Show (tip, null, 4, false);
				return;
			}

			// On an unlocked empty slot, only a player already in the rally gets a toast. data is
			// used without a null check here.
			if (data.isJoined) {
				string tip = ScriptLocalization.Get ("toast_rally_already_joined_tip");
				UIManager.inst.toast.Show (tip, null, 4, false);
			}
			return;
		}
		// Toggles expansion. normalBg stays hidden until the delayed step below has resized it.
		isOpen = !isOpen;
		NGUITools.SetActive (OpenContent, isOpen);
		NGUITools.SetActive (normalBg.gameObject, false);
		RallyData rallyData = DBManager.inst.DB_Rally.Get (rally_id);
		MarchData mard =  DBManager.inst.DB_March.Get (march_id);
		NGUITools.SetActive (disband.transform.parent.gameObject, false);
		// While attacking, only defense rallies show the disband row, and only to the defended
		// player or the march owner. Before that, the rally owner sees it for other players'
		// marches, the target sees it, and in defense the march owner does too.
		if (rallyData.state == RallyData.RallyState.attacking) {
			if (!rallyData.IsDefense ()) {
				NGUITools.SetActive (disband.transform.parent.gameObject, false);
			} else {
				if(rallyData.targetUid == PlayerData.inst.uid)
				{
					NGUITools.SetActive (disband.transform.parent.gameObject, true);
				}
				if(mard.ownerUid == PlayerData.inst.userData.uid)
				{
					NGUITools.SetActive (disband.transform.parent.gameObject, true);
				}
			}
		} else {
			if (rallyData.ownerUid == PlayerData.inst.userData.uid) {
				if (mard.ownerUid != PlayerData.inst.userData.uid) {
					NGUITools.SetActive (disband.transform.parent.gameObject, true);
				}
			} else if (rallyData.targetUid == PlayerData.inst.uid) {
				NGUITools.SetActive (disband.transform.parent.gameObject, true);
			}
			if (rallyData.IsDefense () && mard.ownerUid == PlayerData.inst.userData.uid) {
				NGUITools.SetActive (disband.transform.parent.gameObject, true);
			}
		}
		// Waits 0.01 s so NGUI has laid out the toggled content before its bounds are measured.
		Utils.ExecuteInSecs (0.01f, () => {
			if(!isOpen){
				normalBg.height = 255;
			}else{
				Bounds b = NGUIMath.CalculateRelativeWidgetBounds(this.transform);
				if (disband.transform.parent.gameObject.activeSelf) {
					if(fistTime){
						fistTime = false;
						// E.g. bounds of 400 with the disband row visible give 550 the first time
						// and 430 later. Without the row they give 400 and then 480. Collapsed is
						// fixed at 255.
						normalBg.height = (int)b.size.y + 150;
					}else{
						normalBg.height = (int)b.size.y + 30;				
					}
				} else {
					if(fistTime){
						fistTime = false;
						normalBg.height = (int)b.size.y;
					}else{
						normalBg.height = (int)b.size.y + 80;				
					}
				}
			}
			NGUITools.SetActive (normalBg.gameObject, true);
			// The collider on the parent is rebuilt to the new size, and OnOpenCallBackDelegate
			// lets the container re-layout its table.
			NGUITools.AddWidgetCollider(transform.parent.gameObject);
			childContainer.Reposition ();
			if (OnOpenCallBackDelegate != null) {
				OnOpenCallBackDelegate ();
			}
		});
	}

	 void RefreshTroops()
	{
		marchInfo.SetData (march_id);
	}

	void RefreshDragon()
	{
		MarchData marchData = DBManager.inst.DB_March.Get (march_id);
		RallyData rallyData = DBManager.inst.DB_Rally.Get (rally_id);

		// Rallies with a boss use the monster attack status.
		string status = (rallyData.bossId > 0 ? "attack_monster" : "attack");
		bool showRallyDragonInfo = false;
		// Dragon details appear only in attack rallies on the leader's own march. SetDragon runs
		// only if that march carries a dragon.
		if(!rallyData.IsDefense()){
			if (marchData.ownerUid == rallyData.ownerUid) {
				showRallyDragonInfo = true;
			}
		}
		NGUITools.SetActive (dragonInfo.gameObject, showRallyDragonInfo);
		if (showRallyDragonInfo) {
			if(marchData.isDragonIn)
				dragonInfo.SetDragon(marchData.dragonId, status, (int)marchData.dragon.tendency, marchData.dragon.level);
		}
	}
	/// <summary>
	/// 行军归队
	/// </summary>
	public void RecallMarch()
	{
		RallyData rallydata   = DBManager.inst.DB_Rally.Get (rally_id);
		MarchData marchData = DBManager.inst.DB_March.Get (march_id);
		// The role decides the action, checked in order. The rally owner sends a confirmed
		// repatriate request naming the march owner. The defended player sends that owner's troops
		// home. The march owner recalls the march, and anyone else gets no action.
		if (rallydata.ownerUid == PlayerData.inst.uid) {
			UIManager.inst.OpenPopup ("DoubleButtonPopup", new DoubleButtonPopup.Parameter () {
				title = ScriptLocalization.Get("id_uppercase_confirm"),
				description = ScriptLocalization.Get("war_rally_repatriate_confirmation"),
				leftButtonClickEvent = null,
				rightButtonClickEvent = () =>
				{
					Hashtable postData = new Hashtable();
					postData.Add("uid", PlayerData.inst.uid);
					postData.Add("rally_id", rally_id);
					postData.Add("cancel_uid", marchData.ownerUid);
					RequestManager.inst.SendRequest("rally:repatriate", postData, null, true);
				}
			});
			return;
		}
		if (rallydata.targetUid == PlayerData.inst.uid) {
			GameEngine.Instance.marchSystem.SendTroopHome (marchData.ownerUid);
			return;
		}

		if (marchData.ownerUid == PlayerData.inst.uid) {
			GameEngine.Instance.marchSystem.Recall (march_id);
		}
	}

	public void Refresh()
	{
		RefreshUI();
	}

	public void Speeduphandler()
	{
		MarchSpeedUpPopup.Parameter title = new MarchSpeedUpPopup.Parameter ();
		title.marchData = DBManager.inst.DB_March.Get (march_id);
		UIManager.inst.OpenPopup("MarchSpeedUpPopup", title);
	}

	public void Clear()
	{
		// Clears every troop item, deactivates and destroys it, then empties the list and drops
		// the open callback.
		for(int i=0; i<troopItems.Count;++i)
		{
			AllianceRallyTroopItem item = troopItems [i];
			item.Clear ();
			NGUITools.SetActive (item.gameObject, false);
			Destroy (item);
		}
		troopItems.Clear ();
		OnOpenCallBackDelegate = null;
	}
}
