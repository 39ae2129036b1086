/*
 * Drives a city resource building. It works out the resource gathered since the last collection
 * from a per-second rate and a storage cap, both scaled by benefit percentages, flat benefit
 * values and per-building boosts. From that amount it decides when the harvest button and the
 * collection bubble appear. Start subscribes to city-map updates, and UpdateStatus reloads config
 * and boost entries (UpdateData) and then restarts the timed UI coroutines (UpdateUI). Collecting
 * resets the local collection time, fires icons that fly toward the HUD counter and clears the
 * bubble.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;
using I2.Loc;

public class BuildingControllerResource : BuildingControllerNew
{
	/// <summary>
	/// Chooses which benefit keys, boost item, icon, HUD counter, flying effect and sound the
	/// building uses.
	/// </summary>
	public enum ResType
	{
		Wood = 0,
		Ore = 1,
		Food = 2,
		Silver = 3
	}
	public ResType rt;
	
	/// <summary>
	/// Amount of gathered resource at which the harvest button in the circle menu turns on;
	/// UpdateUI and AddActionButton compare CurRes with this value.
	/// </summary>
	private const double collectInCircle = 1.0; 
	private HubPort mBoostGenerationObject; 
	public const string speedupCollectionEffect = "fx_res_speedup_buff";
	public const string speedupCollectionEffect2 = "fx_res_speedup_buff_top";
	
	public float angle = 10.0f;   
	private Matrix4x4 _offsetMatrix = new Matrix4x4();
	private const float flyTime = 1.0f; 
	public float speedFactorBCR = 20;
	public float reductionTimeBCR = 1;
	public float timeInterval = 0.5f; 
	public float animScale = 1.3f;
	
	/// <summary>
	/// Cache written by the CurRes getter; UpdateUI shadows it with a local of the same name.
	/// </summary>
	private double curRes; 
	private double generateSpeed;
	private double storageMaxValue; 
	private double collectMin; 
	private bool hasCollectionUI = false; 
	private bool hasCollectionBtnInCircle = false;  
	private double baseGenSpeed;
	private double baseStorage; 
	private double collectionMin; 
	private int speedupCost;
	/// <summary>
	/// Server time of the last collection, read from the "update_time" entry or set to now by
	/// FEUpdateData; while it is 0, UpdateUI schedules nothing.
	/// </summary>
	private double lastcollectiontime; 
	private double gen_boost; 
	private double store_boost; 
	private Coroutine btnCoroutine;
	private Coroutine uiCoroutine;
	private Coroutine speedupEffectCoroutine; 
	public float absorbBaseSpeedBCR;
	public float absorbAccelerationBCR;
	
	/// <summary>
	/// VfxManager handles of the two speedup effects; 0 means none is playing, which stops UpdateUI
	/// from creating duplicates.
	/// </summary>
	private long speedupHandle; 
	private long speedupHandle2; 
	
	
	/// <summary>
	/// Per-second rate: base rate times (1 + summed config and alliance percentage) times (1 +
	/// gen_boost), plus a flat config value. Example: base 1, percentage 0.2, gen_boost 1, value 0
	/// gives 1 × 1.2 × 2 = 2.4 per second. An rt outside the four cases leaves both benefits at 0.
	/// </summary>
	public double GenerateSpeed {
		get {
			float allianceResPer=0;
			float allianceResValue=0;
			switch(rt){
				
			case ResType.Food:
				allianceResPer = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage("calc_food_generation") 
					+ AllianceBuildUtils.GetMyAllianceBenefit("prop_resource_generation_percent");
				allianceResValue = ConfigManager.inst.DB_BenefitCalc.GetBenefitValue("calc_food_generation");
				break;
			case ResType.Wood:
				allianceResPer = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage("calc_wood_generation") 
					+ AllianceBuildUtils.GetMyAllianceBenefit("prop_resource_generation_percent");
				allianceResValue = ConfigManager.inst.DB_BenefitCalc.GetBenefitValue("calc_wood_generation");
				break;
			case ResType.Ore:
				allianceResPer = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage("calc_ore_generation") 
					+ AllianceBuildUtils.GetMyAllianceBenefit("prop_resource_generation_percent");
				allianceResValue = ConfigManager.inst.DB_BenefitCalc.GetBenefitValue("calc_ore_generation");
				break;
			case ResType.Silver:
				allianceResPer = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage("calc_silver_generation") 
					+ AllianceBuildUtils.GetMyAllianceBenefit("prop_resource_generation_percent");
				allianceResValue = ConfigManager.inst.DB_BenefitCalc.GetBenefitValue("calc_silver_generation");
				break;
			}
			generateSpeed = baseGenSpeed *(1+ allianceResPer)*(1+gen_boost) + allianceResValue;
			return generateSpeed; 
		}
	}
	
	
	/// <summary>
	/// Cap built the same way from the storage keys and store_boost. Example: base 1000, percentage
	/// 0.5, store_boost 0, value 100 gives 1000 × 1.5 + 100 = 1600.
	/// </summary>
	public double StorageMaxValue {
		get {
			float allianceResPer=0;
			float allianceResValue=0;
			switch(rt){
				
			case ResType.Food:
				allianceResPer = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage("calc_food_storage")
					+ AllianceBuildUtils.GetMyAllianceBenefit("prop_resource_storage_percent");
				allianceResValue = ConfigManager.inst.DB_BenefitCalc.GetBenefitValue("calc_food_storage");
				break;
			case ResType.Wood:
				allianceResPer = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage("calc_wood_storage")
					+ AllianceBuildUtils.GetMyAllianceBenefit("prop_resource_storage_percent");
				allianceResValue = ConfigManager.inst.DB_BenefitCalc.GetBenefitValue("calc_wood_storage");
				break;
			case ResType.Ore:
				allianceResPer = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage("calc_ore_storage")
					+ AllianceBuildUtils.GetMyAllianceBenefit("prop_resource_storage_percent");
				allianceResValue = ConfigManager.inst.DB_BenefitCalc.GetBenefitValue("calc_ore_storage");
				break;
			case ResType.Silver:
				allianceResPer = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage("calc_silver_storage")
					+ AllianceBuildUtils.GetMyAllianceBenefit("prop_resource_storage_percent");
				allianceResValue = ConfigManager.inst.DB_BenefitCalc.GetBenefitValue("calc_silver_storage");
				break;
			}
			storageMaxValue = baseStorage * (1+allianceResPer)*(1+store_boost) + allianceResValue;
			return storageMaxValue; 
		}
	}
	
	/// <summary>
	/// Elapsed server seconds times GenerateSpeed, clamped to StorageMaxValue. Example at 2.4 per
	/// second with cap 1600: 100 s gives 240, and 1000 s gives 2400, clamped to 1600.
	/// </summary>
	public double CurRes{
		get {
			double time = NetServerTime.inst.UpdateTime - lastcollectiontime;
			curRes = time * GenerateSpeed;
			double maxValue = StorageMaxValue; 
			if(curRes>maxValue)
			{
				curRes = maxValue;
			}
			return curRes; 
		}
	}

	/// <summary>
	/// Without a building item nothing is subscribed or loaded; the cached port is used later for
	/// the gold boost request.
	/// </summary>
	void Start () 
	{
		if (mBuildingItem == null)
			return; 
		DBManager.inst.DB_CityMap.onDataUpdated += OnUpgradeBuilding; 
		mBoostGenerationObject = MessageHub.inst.GetPortByAction ("City:boostResourceBuilding");
		UpdateStatus();
		
	}
	public override void RefreshStats ()
	{
		base.RefreshStats();
		UpdateStatus();
		
	}
	/// <summary>
	/// Runs only while active in the hierarchy, because UpdateUI starts coroutines and Unity cannot
	/// start them on an inactive object.
	/// </summary>
	public void UpdateStatus(){
			if (gameObject.activeInHierarchy)
			{
				UpdateData();
				UpdateUI();
			}
	}
	
	void OnDestroy()
	{
		// The unsubscribe is skipped while the engine shuts down, so the database manager is not
		// touched during teardown.
		if (GameEngine.IsAvailable && GameEngine.IsShuttingDown == false) {
			DBManager.inst.DB_CityMap.onDataUpdated -= OnUpgradeBuilding; 
		}
	}
	
	/// <summary>
	/// Button order: the item boost (when the item is owned and there is no job ID), then either
	/// the remaining boost time (job ID set) or the gold boost, then the base buttons, and last the
	/// harvest button.
	/// </summary>
	public override void AddActionButton(ref List<CityCircleBtnPara> ftl)
	{
		string itemname = GetBoostItemName ();
		int count = ItemBag.Instance.GetItemCount (itemname); 

		if(count > 0 && mBuildingItem.mTrainingJobID == 0)
		{
			GameObject goGeneration = AssetManager.Instance.HandyLoad("Prefab/City/ItemBoostResAttachment",null) as GameObject; 
			ItemBoostResAttachment.IBRAData data = new ItemBoostResAttachment.IBRAData(); 
			Dictionary<string,string> para = new Dictionary<string, string>();
			{
				para.Add("num", count.ToString());
			}
			// Bracketed hex codes set the text color and [-] ends it.
			data.content = "[fdf691]"+ScriptLocalization.GetWithPara("item_resource_boost_own", para)+"[-]"; 
			data.typename = GetIconName(); 
		
			string content = ScriptLocalization.Get("kingdom_city_mycity_boost") + "\n[24fa24]" + "1 "+ ScriptLocalization.Get("id_day") +"[-]";
			CityCircleBtnPara para_use; 
			para_use = new CityCircleBtnPara(AtlasType.Gui_2,string.Empty ,
			                                 content , new EventDelegate(() => {
				AudioManager.Instance.PlaySound("sfx_rural_resource_boost");
				Hashtable postData = new Hashtable(); 
				postData.Add("building_id", mBuildingItem.mID ); 
				// Spends one boost item on this building; the callback refreshes the data and the
				// UI.
				ItemBag.Instance.UseItem(itemname, postData, (ret,obj) =>
				                         {
					UpdateStatus();
				}, 1);	
			}),true, null, goGeneration, data);
			ftl.Add(para_use);
		} 
		
		if(mBuildingItem.mTrainingJobID > 0)
		{
			// Stays empty when the job is missing or already finished.
			string time = string.Empty; 
			JobHandle handle = JobManager.Instance.GetJob (mBuildingItem.mTrainingJobID); 
			if(handle != null && !handle.IsFinished ())
			{
				int flTime = handle.LeftTime(); 
				// The shown count is one higher than the whole hours or minutes left. Example:
				// 5400 s gives hour 1 and shows 2 hours; 1500 s gives hour 0, min 25 and shows 26
				// minutes.
				int hour = flTime / 3600; 
				int min = flTime / 60; 
				if(hour == 0)
				{
					time = (min+1).ToString() + " " + ScriptLocalization.Get("id_minute");  
				}
				else
				{
					time = (hour+1).ToString() + " " + ScriptLocalization.Get("id_hour"); 
				}
			}
			
			string content_cancel = ScriptLocalization.Get("item_resource_boost_remaining")+ "\n" + "[24fa24]" + time.ToString() + "[-]";  
			CityCircleBtnPara para_cancel; 
			para_cancel = new CityCircleBtnPara(AtlasType.Gui_2, "icon_time_boost",
			                                    content_cancel, null,false);
			ftl.Add(para_cancel);
		}
		
		else 
		{
			GameObject goGeneration = AssetManager.Instance.HandyLoad("Prefab/City/GoldBoostResAttachment",null) as GameObject; 
			GoldBoostResAttachment.GBRAData data = new GoldBoostResAttachment.GBRAData(); 
			// The gold cost is drawn red when the player's currency is below it.
			if(PlayerData.inst.hostPlayer.Currency >= speedupCost)
			{
				data.content = string.Format( "[fdf691]" +speedupCost+"[-]"); 
			}
			else
			{
				data.content = string.Format("[ff0000]"+ speedupCost +"[-]"); 
			}

			string content = ScriptLocalization.Get("kingdom_city_mycity_boost") + "\n[24fa24]" + "1 "+ ScriptLocalization.Get("id_day") +"[-]";
			
			string tileName = ConfigManager.inst.DB_Building.GetData(mBuildingItem.mType, mBuildingItem.mLevel ).Building_LOC_ID;
			string translatedTileName = ScriptLocalization.Get(tileName);

			Dictionary<string, string> para = new Dictionary<string, string>();
			{
				para.Add("num", speedupCost.ToString());
				para.Add("resource_tile_name", translatedTileName);
			}
			
			string confirm = ScriptLocalization.GetWithPara("confirm_gold_spend_resource_boost_desc", para);
			
			CityCircleBtnPara para_use; 
			para_use = new CityCircleBtnPara(AtlasType.Gui_2,"icon_time_boost" , 
			                                 content , new EventDelegate(() => {
				// Gold is spent only after the popup is confirmed; the server reply plays the
				// boost sound and refreshes the building.
				UIManager.inst.OpenPopup("GoldConsumePopup", new GoldConsumePopup.Parameter() {
					confirmButtonClickEvent = ()=>{
						Hashtable postData = new Hashtable();
						postData.Add("building_id",mBuildingItem.mID);
						mBoostGenerationObject.SendRequest(postData, (ret, obj) => {
							AudioManager.Instance.PlaySound("sfx_rural_resource_boost");
							UpdateStatus();
						}, false);
					},
					description = confirm,
					goldNum = speedupCost
				});
			}),true, null, goGeneration, data);
			ftl.Add(para_use);
		}
		base.AddActionButton(ref ftl);
		// Enabled only once hasCollectionBtnInCircle has been set by UpdateUI.
		CityCircleBtnPara para_harvest;
		para_harvest = new CityCircleBtnPara(AtlasType.Gui_2, GetIconName(),
		                                     "resource_collect", new EventDelegate(() => {
			CollectResource();
		}),hasCollectionBtnInCircle);
		double currentRes = CurRes;
		// Seconds until CurRes reaches 1. Example: 0.4 gathered at 0.2 per second gives 3 s, and
		// the button gets that delay plus an enabled copy to switch to.
		float DelayTime = (float)((1 > currentRes ? 1 - currentRes : 0) / GenerateSpeed);
		if(DelayTime > 0)
		{
			CityCircleBtnPara para_Replace;
			para_Replace = new CityCircleBtnPara(AtlasType.Gui_2, GetIconName(),
			                                     "resource_collect", new EventDelegate(() => {
				CollectResource();
			}),true);
			para_harvest.refreshTime = DelayTime;
			para_harvest.refreshPara = para_Replace;
		}
		ftl.Add(para_harvest);
	}
	
	/// <summary>
	/// Returns the 24-hour boost item for the type, or null for any other value.
	/// </summary>
	string GetBoostItemName ()
	{
		switch (rt) {
			case ResType.Food:
				return "item_boost_foodboost_24h";
			case ResType.Wood:
				return "item_boost_woodboost_24h"; 
			case ResType.Ore:
				return "item_boost_oreboost_24h";
			case ResType.Silver:
				return "item_boost_silverboost_24h";
			default:
				return null; 
		}
	}
	
	string GetIconName(){
		switch (rt) {
			case ResType.Food:
				return "food_icon";
			case ResType.Wood:
				return "wood_icon"; 
			case ResType.Ore:
				return "ore_icon";
			case ResType.Silver:
				return "silver_icon";
			default:
				return null; 
		}
	}
	
	/// <summary>
	/// Called for every city-map update; only updates for this building's ID trigger a refresh.
	/// </summary>
	public void OnUpgradeBuilding(CityMapData cmd)
	{
		if (IsID(cmd.buildingId)) {
			UpdateStatus();
		}
	}

	/// <summary>
	/// GenerateInHour is divided by 3600 so every rate in this class is per second.
	/// </summary>
	void UpdateData(){
		if (mBuildingItem == null)
			return;
		BuildingInfo data = ConfigManager.inst.DB_Building.GetData(mBuildingItem.mType, mBuildingItem.mLevel);
		baseGenSpeed = data.GenerateInHour/3600.0f; 
		baseStorage = data.Storage; 
		collectionMin = data.CollectionMin; 
		speedupCost = data.SpeedupGold; 
		// The store boost and time values keep their previous values when the building data lacks
		// an entry of that type; without a gen_boost entry the generation boost is 0.
		gen_boost = 0;
		foreach(InBuildingData inBuildingData in mBuildingItem.inBuildingData)
		{
			if("gen_boost" == inBuildingData.type)
			{
				gen_boost = double.Parse(inBuildingData.value); 
			}
			if("store_boost" == inBuildingData.type)
			{
				store_boost = double.Parse(inBuildingData.value); 
			}
			if("update_time" == inBuildingData.type)
			{
				lastcollectiontime = double.Parse(inBuildingData.value); 
			}
		}
	}
	
	/// <summary>
	/// Stops the pending timers first so repeated refreshes do not stack them. The speedup removal
	/// timer is stopped only when no effect handle is live, so a playing effect keeps its timer.
	/// </summary>
	void UpdateUI(){
		if(btnCoroutine != null)
		{
			StopCoroutine(btnCoroutine); 
		}
		if(uiCoroutine != null)
		{
			StopCoroutine(uiCoroutine); 
		}
		if(speedupEffectCoroutine != null && speedupHandle == 0L && speedupHandle2 == 0L)
		{
			StopCoroutine(speedupEffectCoroutine); 
		}
		if(lastcollectiontime == 0)
		{
			return; 
		}
		double curRes = CurRes; 
		
		if(curRes == 0)
		{
			return ; 
		}
		
		double genSpeed = GenerateSpeed; 
		// Seconds until the harvest button should turn on. Example: 0.25 gathered at 0.5 per
		// second gives (1 - 0.25) / 0.5 = 1.5 s; at 1 or more it is 0 and the button turns on at
		// once.
		double inBtnDeltaTime = (collectInCircle-curRes>0 ? collectInCircle-curRes : 0) / genSpeed; 
		if(inBtnDeltaTime == 0)
		{
			hasCollectionBtnInCircle = true; 
		}
		
		else
		{
			btnCoroutine = StartCoroutine(SetCBtnInCircle(inBtnDeltaTime));
		} 
		
		// If the bubble is not yet shown, it is scheduled for when CurRes reaches collectionMin,
		// and the building shows its production state until then. Example: min 50, gathered 20, 3
		// per second gives a 10 s wait.
		if(!hasCollectionUI)
		{
			double deltaTime = (collectionMin-curRes>0 ? collectionMin-curRes : 0) / genSpeed; 
			uiCoroutine = StartCoroutine(SetCUI(deltaTime)); 
			ShiftBuildingStates(false); 
		}
		
		if(mBuildingItem.mTrainingJobID > 0) 
		{
			JobHandle handle = JobManager.Instance.GetJob(mBuildingItem.mTrainingJobID); 
			// Both effects are created together and removed after the job's remaining seconds.
			if(handle != null && !handle.IsFinished() && speedupHandle == 0L && speedupHandle2 == 0L )
			{
				int flTime = handle.LeftTime(); 
				speedupHandle = VfxManager.Instance.CreateAndPlay("Prefab/VFX/" + speedupCollectionEffect, this.transform);
				speedupHandle2 = VfxManager.Instance.CreateAndPlay("Prefab/VFX/" + speedupCollectionEffect2,this.transform);
				speedupEffectCoroutine = StartCoroutine(DestorySpeedupEffect(flTime)); 
			}
		}
	}

	/// <summary>
	/// The effects must run before FEUpdateData, because they read CurRes for the amount and the
	/// bullet count; after the reset CurRes is near zero. ResetResource runs last, clearing the
	/// flags and the bubble after UpdateStatus has run.
	/// </summary>
	void CollectResource()
	{
		BroadcastCollectionEffect (); 
		BroadcastCollectionSFX (); 
		CitadelSystem.inst.CollectionList.Add(mBuildingItem.mID);
 		this.FEUpdateData();
		UpdateStatus();
		ResetResource();  
	}
	
	/// <summary>
	/// Sets the time only locally; the server's value comes back through "update_time" on the next
	/// UpdateData.
	/// </summary>
	void FEUpdateData()
	{
		lastcollectiontime = NetServerTime.inst.UpdateTime; 
	}
	
	/// <summary>
	/// Finds the bubble by its clone name and destroys it, then switches back to the production
	/// state.
	/// </summary>
	void ResetResource()
	{
		hasCollectionBtnInCircle = false; 
		hasCollectionUI = false; 
		Transform existUI; 
		existUI = this.transform.FindChild("CollectionResUI(Clone)"); 
		if(null != existUI)
		{
			Destroy(existUI.gameObject); 
		}
		ShiftBuildingStates(false); 
	}
	
	/// <summary>
	/// Shows either the "production" or the "harvest" child; does nothing unless both exist.
	/// </summary>
	void ShiftBuildingStates(bool canharvest)
	{
		GameObject production = Utils.FindChild(this.gameObject, "production"); 
		GameObject harvest = Utils.FindChild(this.gameObject, "harvest"); 
		if(null != production && null!= harvest)
		{
			production.SetActive (!canharvest); 
			harvest.SetActive(canharvest); 
		}
	}
	
	IEnumerator SetCBtnInCircle(double time)
	{
		yield return new WaitForSeconds((float)time); 
		hasCollectionBtnInCircle = true; 
	}
	
	IEnumerator SetCUI(double time)
	{
		yield return new WaitForSeconds((float)time); 
		CityCircleBtnPara para; 
		para = new CityCircleBtnPara(AtlasType.Gui_2, GetIconName(), 
		                             null, new EventDelegate(this.CollectResource), true); 
		CollectionUIManager.Instance.OpenCollectionUI(transform, para, CollectionUIManager.CollectionType.CollectionRes); 
		ShiftBuildingStates(true); 
		hasCollectionUI = true; 
	}
	
	IEnumerator DestorySpeedupEffect(double time)
	{
		yield return new WaitForSeconds((float)time); 
		VfxManager.Instance.Delete(speedupHandle); 
		VfxManager.Instance.Delete(speedupHandle2); 
		speedupHandle = 0; 
		speedupHandle2 = 0;
	}
			
	#region Bullet Special Effect Code 
	
	/// <summary>
	/// Picks the effect prefab and HUD counter by type and truncates the amount to long. The bullet
	/// coroutine runs on the HUD counter, so it belongs to that object rather than to this
	/// building.
	/// </summary>
	void BroadcastCollectionEffect()
	{
		GameObject go = null; 
		HUDResource rp = null; 
		switch (rt) {
		case ResType.Food:
			go = CitadelSystem.inst.foodCollectionGOB; 
			rp = CitadelSystem.inst.mPublicHUD.mFood;
			break;
		case ResType.Wood:
			go = CitadelSystem.inst.woodCollectionGOB; 
			rp = CitadelSystem.inst.mPublicHUD.mWood; 
			break; 
		case ResType.Ore:
			go = CitadelSystem.inst.oreCollectionGOB; 
			rp = CitadelSystem.inst.mPublicHUD.mOre; 
			break; 
		case ResType.Silver:
			go = CitadelSystem.inst.silverCollectionGOB; 
			rp = CitadelSystem.inst.mPublicHUD.mSilver;
			break; 
		default:
			break;
		}
		
		long increaseValue = (long)CurRes;
		// Plays the increase animation once at an offset from the HUD counter and once at the
		// building.
		rp.PlayIncreaseAnimaition (rp.transform, new Vector3(0.0f,-170.0f), increaseValue);
		
		rp.StartCoroutine (PlayCollectionEffect(go, rp.mResouceIcon.transform ));
		rp.PlayIncreaseAnimaition (this.transform, Vector3.zero, increaseValue);
	}
	
	/// <summary>
	/// Fires bullets in a fan that alternates left and right of the building-to-icon direction,
	/// waiting timeInterval between shots. Example with angle 10: bullets 0 to 3 are rotated -5,
	/// +5, -15 and +15 degrees about z.
	/// </summary>
	IEnumerator PlayCollectionEffect(GameObject go,Transform gt)
	{
		Vector3 beginpos = GetBeginPosition (gt.parent);
		
		int count = GetBulletCount ();
		float shift = ((float)count - 1.0f) * angle / 2; 
		Vector3 direction = gt.localPosition - beginpos;
		
		for(int i = 0; i< count; i++)
		{
			int a = i / 2;   
			float shift1 = ((float)a) * angle; 
			float shiftangle1; 
			if(i%2 ==0 )
			{
				shiftangle1 = -(angle / 2 + shift1); 
			}
			else
			{
				shiftangle1 = angle / 2 + shift1; 
			}
			
			float initangle = (float)i * angle; 
			float shiftangle = initangle - shift; 
			Quaternion selfrotation = Quaternion.Euler(0.0f, 0.0f, shiftangle1);
			_offsetMatrix.SetTRS(Vector3.zero, selfrotation, Vector3.one);
			Vector3 finaldir = _offsetMatrix.MultiplyVector(direction);
			Shoot (beginpos,finaldir ,go, gt);
			yield return new WaitForSeconds(timeInterval); 
		}
	}
	
	/// <summary>
	/// Each bullet adds its own Shooter to the icon; when it finishes, the callback despawns the
	/// effect, plays the icon's animation and removes that Shooter.
	/// </summary>
	void Shoot(Vector3 beginpos, Vector3 finaldir, GameObject go, Transform gt)
	{
		GameObject effect = PrefabManager.Instance.Spawn(go, gt.parent); 
		effect.transform.localScale = new Vector3(animScale, animScale, animScale); 
		effect.transform.localPosition = beginpos; 
		Shooter st = gt.gameObject.AddComponent<Shooter>(); 
		
		
		Shooter.ShooterPara para = new Shooter.ShooterPara ();
		para.go = effect;
		para.begin = beginpos;
		para.end = gt.transform.localPosition;
		para.initspeed = finaldir.normalized;
		para.onFinished = () => {
			PrefabManager.Instance.Destroy (effect, true);
			gt.GetComponent<Animation>().Play(); 
			Destroy(st); 
		}; 
		para.absorbBaseSpeed = this.absorbBaseSpeedBCR;
		para.absorbAcceleration = this.absorbAccelerationBCR;
		para.speedFactor = speedFactorBCR;
		para.reductionTime = reductionTimeBCR; 
		st.Shoot (para); 
	}
	
	void BroadcastCollectionSFX()
	{
		switch (rt)
		{
		case ResType.Food:
			AudioManager.Instance.PlaySound("sfx_rural_collect_farm");
			break; 
		case ResType.Wood:
			AudioManager.Instance.PlaySound("sfx_rural_collect_sawmill");
			break;
		case ResType.Ore:
			AudioManager.Instance.PlaySound("sfx_rural_collect_mine");
			break;
		case ResType.Silver:
			AudioManager.Instance.PlaySound("sfx_rural_collect_house");
			break;
		default:
			break;
		}
	}
	#endregion
	
	#region Conversion 
	/// <summary>
	/// Maps the building's world position through the city camera's viewport into HUD camera world
	/// space, then into the target's local space, with z forced to -1.
	/// </summary>
	Vector3 GetBeginPosition(Transform target)
	{
		Camera cityCamera = UIManager.inst.cityCamera.GetComponent<Camera>(); 
		Camera HUDCamera = UIManager.inst.ui2DCamera; 
		Vector3 Vpos = cityCamera.WorldToViewportPoint(this.gameObject.transform.position); 
		Vector3 pos = HUDCamera.ViewportToWorldPoint(Vpos);
		Vector3 targetSpacePos = target.transform.InverseTransformPoint(pos);
		targetSpacePos.z = -1.0f; 
		return targetSpacePos; 
	}
	
	Vector3 GetTargetPosition(Transform target)
	{
		Camera cityCamera = UIManager.inst.cityCamera.GetComponent<Camera>(); 
		Camera HUDCamera = UIManager.inst.ui2DCamera; 
		Vector3 Vpos = HUDCamera.WorldToViewportPoint(target.transform.position); 
		Vector3 pos = cityCamera.ViewportToWorldPoint(Vpos); 
		Vector3 targetSpacePos = this.gameObject.transform.InverseTransformPoint(pos); 
		return targetSpacePos; 
	}
	
	/// <summary>
	/// Bullet count by fill ratio, in bands of 0.2: 2, 4, 6, 8 or 10. Example: 800 of 1600 is 0.5,
	/// which gives 6 bullets.
	/// </summary>
	int GetBulletCount()
	{
		int rst = 0; 
		double progress = CurRes/StorageMaxValue; 
		if(progress < 0.2)
		{
			rst = 2; 
		}
		else if(progress >=0.2 && progress < 0.4)
		{
			rst = 4; 
		}
		else if(progress >= 0.4 && progress < 0.6)
		{
			rst = 6; 
		}
		else if(progress >= 0.6 && progress < 0.8)
		{
			rst = 8; 
		}
		else if(progress >= 0.8 )
		{
			rst = 10; 
		}
		return rst; 
	}
	#endregion
	
	#region Estimate Time 
	/// <summary>
	/// Seconds until storage is full. Example: cap 1600, 240 gathered, 2.4 per second gives 1360 /
	/// 2.4 ≈ 566.7 s; 0 once full.
	/// </summary>
	internal float GetFullLeftTime()
	{
		double curRsc = CurRes;  
		double maxRsc = StorageMaxValue; 
		if(curRsc >= maxRsc)
		{
			return 0; 
		}
		else
		{
			return (float)((maxRsc - curRsc)/(GenerateSpeed)); 
		}
	}
	#endregion  
}
