using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using UI;

/// <summary>
/// The stats panel of the research detail dialog: the tech's image, rank, name and level, its
/// research time before and after boosts and its instant price, then a column of requirement rows
/// (queue, buildings, techs, resources) and of reward rows (power, benefits). Rows are clones of
/// the panel's inactive template rows and are stacked from the queue template down; SetDetails
/// clears them, so it runs before any row is added.
/// </summary>
public class ConstructionResearchDetailStats : MonoBehaviour
{
	public enum Requirement
	{
		NONE,
		FOOD,
		WOOD,
		SILVER,
		ORE,
		BUILDING,
		TECH,
		QUEUE
	}

	public enum Rewards
	{
		NONE,
		POWER,
		DEFAULT
	}

	public UISprite mImage;
	public UILabel mRank;
	public UILabel mTitle;
	public UILabel mLevel;
	public UILabel mTime;
	public UILabel mTimeBoost;
	public UILabel mInstantValue;

	//requirement templates
	public GameObject mQueueFullReqBtn;
	public GameObject mBuildingReqBtn;
	public GameObject mTechReqBtn;
	public GameObject mFoodReqBtn;
	public GameObject mWoodReqBtn;
	public GameObject mSilverReqBtn;
	public GameObject mOreReqBtn;

	//reward templates
	public GameObject mRewardPower;
	public GameObject mRewardDefault;

	//buttons
	public UIButton mBuildBtn;
	public UIButton mInstBuidBtn;

	private List<GameObject> _rows = new List<GameObject>();
	private GameObject _queueRow;
	private float _requirementsY;
	private float _rewardsY;
	private Action _onClose;

	/// <summary>
	/// Fills the header and clears the rows of the last showing. normalSeconds is the research
	/// time before boosts and boostSeconds after them; onClose runs on the close button.
	/// </summary>
	public void SetDetails(string image, string rank, int normalSeconds, int boostSeconds, int instantGold, string name, int level, string techLevelID, Action onClose)
	{
		mImage.spriteName = image;
		mRank.text = rank;
		mTitle.text = name;
		mLevel.text = "LV." + level;
		mTime.text = Utils.ConvertSecsToString(normalSeconds);
		mTimeBoost.text = Utils.ConvertSecsToString(boostSeconds);
		mInstantValue.text = Utils.FormatThousands(instantGold.ToString());
		_onClose = onClose;
		ResetData();
	}

	/// <summary>
	/// Destroys the added rows and puts both layout cursors back at their templates: requirements
	/// from the top edge of the queue template, rewards from the power template.
	/// </summary>
	public void ResetData()
	{
		for (int i = _rows.Count - 1; i >= 0; i--)
		{
			GameObject.Destroy(_rows[i]);
		}
		_rows.Clear();
		_queueRow = null;
		_requirementsY = mQueueFullReqBtn.transform.localPosition.y + mQueueFullReqBtn.GetComponent<UIWidget>().height / 2;
		_rewardsY = mRewardPower.transform.localPosition.y + mRewardPower.GetComponent<UIWidget>().height / 2;
	}

	public void OnCloseBtnPressed()
	{
		if (_onClose != null)
		{
			_onClose();
		}
	}

	/// <summary>
	/// The queue is full: the queue row's button speeds up the research that holds it.
	/// </summary>
	public void SetQueueFull()
	{
		if (_queueRow == null)
		{
			return;
		}
		ConstructionRequirementBtn cmpt = _queueRow.GetComponent<ConstructionRequirementBtn>();
		cmpt.mGetMoreBtn.GetComponent<UIButton>().onClick.Add(new EventDelegate(OnQueueSpeedUpConfirmed));
		cmpt.SetLabel(ScriptLocalization.Get("id_uppercase_speedup", false));
	}

	/// <summary>
	/// Opens the speed-up popup for the research that is running.
	/// </summary>
	public void OnQueueSpeedUpConfirmed()
	{
		TechLevel current = ResearchManager.inst.CurrentResearch;
		if (current == null)
		{
			D.warn("No research happening.");
			return;
		}
		UIManager.inst.OpenPopup("SpeedUpPopup", new SpeedUpPopUp.Parameter()
		{
			jobId = ResearchManager.inst.GetJobId(current),
			speedupType = ItemBag.ItemType.speedup,
			timerType = TimerType.TIMER_RESEARCH
		});
	}

	/// <summary>
	/// Adds a requirement row below the last one. Resource and queue rows show "owned/needed",
	/// owned in red while short; building and tech rows show the level needed and the name.
	/// </summary>
	public GameObject AddRequirement(Requirement requirement, string icon, string name, double amount, double need)
	{
		GameObject template = null;
		switch (requirement)
		{
		case Requirement.FOOD:
			template = mFoodReqBtn;
			break;
		case Requirement.WOOD:
			template = mWoodReqBtn;
			break;
		case Requirement.SILVER:
			template = mSilverReqBtn;
			break;
		case Requirement.ORE:
			template = mOreReqBtn;
			break;
		case Requirement.BUILDING:
			template = mBuildingReqBtn;
			break;
		case Requirement.TECH:
			template = mTechReqBtn;
			break;
		case Requirement.QUEUE:
			template = mQueueFullReqBtn;
			break;
		default:
			return null;
		}

		GameObject go = NGUITools.AddChild(template.transform.parent.gameObject, template);
		go.SetActive(true);
		_requirementsY = Place(go, _requirementsY);

		ConstructionRequirementBtn cmpt = go.GetComponent<ConstructionRequirementBtn>();
		// The clone copies the template's handlers.
		cmpt.mGetMoreBtn.GetComponent<UIButton>().onClick.Clear();
		bool met = amount >= need;
		switch (requirement)
		{
		case Requirement.BUILDING:
		case Requirement.TECH:
			cmpt.SetDetails(icon, "LV." + need, name, met, false);
			break;
		case Requirement.QUEUE:
			met = amount < need;
			cmpt.SetDetails(icon, AmountOfNeed(amount, need, true), met ? "QUEUE" : ScriptLocalization.Get("id_uppercase_queue_full", false), met, true);
			_queueRow = go;
			break;
		default:
			cmpt.SetDetails(icon, AmountOfNeed(amount, need, !met), name, met, false);
			break;
		}

		_rows.Add(go);
		return go;
	}

	/// <summary>
	/// Adds a reward row. A power row shows "+value"; a benefit row takes the property's internal
	/// id as name and shows the property's name with the value. An unknown property adds no row
	/// and returns null.
	/// </summary>
	public GameObject AddRewards(Rewards reward, string icon, string name, string value)
	{
		GameObject go = null;
		switch (reward)
		{
		case Rewards.POWER:
			go = NGUITools.AddChild(mRewardPower.transform.parent.gameObject, mRewardPower);
			go.SetActive(true);
			_rewardsY = Place(go, _rewardsY);
			go.GetComponent<ConstructionRewardBtn>().SetDetails(icon, "+" + value, null);
			break;
		case Rewards.DEFAULT:
			PropertyDefinition p = ConfigManager.inst.DB_Properties[int.Parse(name)];
			if (p == null)
			{
				return null;
			}
			go = NGUITools.AddChild(mRewardDefault.transform.parent.gameObject, mRewardDefault);
			go.SetActive(true);
			_rewardsY = Place(go, _rewardsY);
			go.GetComponent<ConstructionRewardBtn>().SetDetails(icon, value, p.Name);
			break;
		default:
			return null;
		}

		_rows.Add(go);
		return go;
	}

	/// <summary>
	/// Centres the row below the cursor and returns the cursor below the row.
	/// </summary>
	private float Place(GameObject go, float cursor)
	{
		int height = go.GetComponent<UIWidget>().height;
		Utils.SetLPY(go, cursor - height / 2);
		return cursor - height;
	}

	/// <summary>
	/// "owned/needed" with thousands separators, owned in red ("[e71200]…[-]") when short is set.
	/// </summary>
	private string AmountOfNeed(double amount, double need, bool shortOf)
	{
		string owned = Utils.ConvertNumberToNormalString((long)amount);
		if (shortOf)
		{
			owned = "[e71200]" + owned + "[-]";
		}
		return owned + "/" + Utils.ConvertNumberToNormalString((long)need);
	}
}
