/*
 * Dragon lair building that moves from an egg to a live dragon. InitDragonEgg places the loaded
 * egg, drives its growth from the training job and offers a collect button. City map changes for
 * this building open or close that button. Collecting calls the dragon controller, whose callback
 * plays the hatch effect, replaces the egg with the animated dragon and opens the naming popup.
 * While no dragon data exists, the action menu greys out the dragon buttons along with info and
 * upgrade.
 */
using UnityEngine;
using System.Collections;

public class BuildingControllerDragonLair : BuildingControllerNew
{
	public const string dragonmotionpath = "Prefab/City/CityDragonMotionPath";
	public GameObject eggroot;
	public GameObject dragonroot;
	public GameObject collectionroot;

	private GameObject dragonegg;
	private DragonCityAnimationController dragonmotionroot;

	public override void AddActionButton(ref System.Collections.Generic.List<CityCircleBtnPara> ftl)
	{
		base.AddActionButton(ref ftl);
		ftl.Add(CCBPair["dragonAttribute"]);
		ftl.Add(CCBPair["dragonSkill"]);
		// These flags live on shared button objects from CCBPair, so both branches set them and
		// undo values left by an earlier call.
		if (PlayerData.inst.dragonData == null)
		{
			CCBPair["dragonAttribute"].isActive = false;
			CCBPair["dragonSkill"].isActive = false;
			CCBPair["buildinginfo"].isActive = false;
			CCBPair["buildingupgrade"].isActive = false;
		}
		else
		{
			CCBPair["dragonAttribute"].isActive = true;
			CCBPair["dragonSkill"].isActive = true;
			CCBPair["buildinginfo"].isActive = true;
			CCBPair["buildingupgrade"].isActive = true;
		}

	}

	private DragonView _dragonView;
	private void Start()
	{
		DB.DBManager.inst.DB_CityMap.onDataChanged += OnCityDataChange;
	}

	private void OnDestroy()
	{		
		if (GameEngine.IsAvailable && !GameEngine.IsShuttingDown)
		{
			var dragonController = GetComponentInChildren<DragonCityAnimationController>();
			if (dragonController != null)
			{
				dragonController.Dispose();
			}
			DB.DBManager.inst.DB_CityMap.onDataChanged -= OnCityDataChange;
		}
		
	}

	private void OnCityDataChange(DB.CityMapData data)
	{
		
		if (data.buildingId == mBuildingItem.mID)
		{
			CollectionDragon();
		}
	}

	public void CollectionDragon()
	{
		// Opens the collect button only while the item is in building and none is open yet, and
		// closes an open one once it is not, so repeated data changes do not stack buttons.
		if (mBuildingItem.mInBuilding && null == GetComponentInChildren<CollectionUI>())
		{
			CityCircleBtnPara btnPara1 = new CityCircleBtnPara(AtlasType.Gui_2, "btn_finish_dragon", "id_train", new EventDelegate(() =>
			{
				PlayerData.inst.dragonController.CollectDragon(mBuildingID, OnCollectDragon);
			
			}), true);
		
			CollectionUIManager.Instance.OpenCollectionUI(collectionroot.transform, btnPara1,
				CollectionUIManager.CollectionType.TrainSoldier);
		}
		else if (!mBuildingItem.mInBuilding && null != GetComponentInChildren<CollectionUI>())
		{
			GetComponentInChildren<CollectionUI>().Close();
		}
	}

	private void OnCollectDragon(object para)
	{
		StartCoroutine(PlayCollectionEffect());
	}

	private IEnumerator PlayCollectionEffect()
	{
		AudioManager.Instance.PlaySound("sfx_harvest_dragon_egg");
		
		var de = dragonegg.GetComponent<DragonEgg>();
		de.StartCoroutine(de.PlayState(0,4));

		// Gives the egg's state animation one second before the egg is removed and the dragon is
		// created.
		yield return new WaitForSeconds(1);
		de.DisposeEffect();
		dragonegg.transform.parent = null;
		Destroy(dragonegg);
		dragonegg = null;
		InitDragon();
		UI.UIManager.inst.OpenPopup("Dragon/DragonNamePopup", null);
	}

	private void NiceToMeetYou(Transform motionroot)
	{
		motionroot.GetComponent<Animator>().Play("Welcome");
		Utils.ExecuteInSecs(2, ShowGetDragonUI);
	}

	private void ShowGetDragonUI()
	{
		UI.UIManager.inst.OpenPopup("Dragon/DragonNamePopup", null);
	}

	public void InitDragonEgg(Object egg, bool ret)
	{
		// Called with the loaded egg prefab; the cached asset is released right after the copy is
		// made.
		dragonegg = Instantiate(egg) as GameObject;
		
		AssetManager.Instance.UnLoadAsset("Prefab/City/dragonegg");
		dragonegg.transform.parent = eggroot.transform;
		dragonegg.transform.localScale = Vector3.one;
		DragonEgg de = dragonegg.GetComponent<DragonEgg>();
		JobHandle job = JobManager.Instance.GetJob(mBuildingItem.mTrainingJobID);
		// An unfinished training job sets the egg's stage from its left and total time; otherwise
		// the egg plays through all its steps.
		if (job != null && !job.IsFinished())
		{
			int leftTime = job.LeftTime();
			int totalTime = job.Duration();
			de.UpdateStates(leftTime, totalTime);
		}
		else
		{
			de.StartCoroutine(de.PlayState(0, de.stepnum));
		}
		
		CollectionDragon();
	}

	public void InitDragon()
	{
		GameObject motionrootprefab = AssetManager.Instance.HandyLoad(dragonmotionpath) as GameObject;
		dragonmotionroot = (Instantiate(motionrootprefab) as GameObject).GetComponent<DragonCityAnimationController>();
		dragonmotionroot.transform.parent = dragonroot.transform;
		dragonmotionroot.transform.localPosition = Vector3.zero;
		dragonmotionroot.transform.localScale = Vector3.one;
		dragonmotionroot.transform.localRotation = Quaternion.Euler(Vector3.one);
		dragonmotionroot.Init(dragonmotionroot.transform);
	}

	/// <summary>
	/// Re-enabling the lair replays the city entrance animation if a dragon already exists.
	/// </summary>
	private void OnEnable()
	{
		if (null != dragonmotionroot)
		{
			dragonmotionroot.DragonView.SetAnimationStateTrigger("EnterCity");
		}
	}
}
