/*
 * Lets the player spend speed-up items on one timed job, and use free speed-up time on construct,
 * upgrade and destruct timers. OnShow copies the Parameter, subscribes to per-second ticks, item
 * data events and scroll drags, and then builds one icon per owned speed-up item, sorted by item
 * Value, with the first one selected. The selected item and the use count drive the slider, the
 * input field and the time label. CalcItem, Require and MaxCount all recompute from the job's
 * remaining time minus any free time. Each second the job bar is refreshed, the count is
 * recalculated unless the player has adjusted it, and the popup closes once no time remains.
 * OnHide clears the icons and unsubscribes.
 */
using UnityEngine;
using DB;
using UI;
using System.Collections.Generic;
using System;
using I2.Loc;
using System.Collections;

public class SpeedUpPopUp : Popup 
{
    /// <summary>
    /// jobId is used to look up the job in JobManager, and tarBC is used by UseFree to find the
    /// building's CityTimerbar.
    /// </summary>
    public class Parameter : PopupParameter
    {
		public long jobId;
		public long marchId;
		public ItemBag.ItemType speedupType;
		public TimerType timerType;
		public BuildingController tarBC;
    }

	public IconGroup group;
	public UIScrollView scroll;
	public UILabel normalatip;
	public UIProgressBar timeProgress;
	public UILabel timeprogressLabel;
	public UISlider countProgress;
	public UIInput inputLabel;
	public UILabel normalTime;
	public UIButton useButton;
	public UILabel buttonLabel;
	public UILabel freetimeLabel;
	public UISprite left;
	public UISprite right;
	public GameObject countContent;

	[NonSerialized]
	public ItemBag.ItemType speedupType;
	[NonSerialized]
	public TimerType mTimerType;
	long m_JobId;
	[NonSerialized]
	public BuildingController mTarBC;

	Dictionary<int,SpeedUpItem> speedUpItems = new Dictionary<int,SpeedUpItem>();

	int selectedItem = 0;

	int _useCount = 0;

	// 动画
	public Animation animation;

	/// <summary>
	/// The setter ignores values outside 1..MaxCount, so pressing add at the maximum or remove at 1
	/// changes nothing. Any accepted value redraws the controls through CalcItem.
	/// </summary>
	int UseCount
	{
		get
		{
			return _useCount;
		}
		set
		{
			if(_useCount != value && value > 0 &&  value <= MaxCount && value != 0)
			{
				_useCount = value;
				CalcItem();
			}
		}
	}

	bool init = false;

	#region ProgressBar Fix

	/// <summary>
	/// While this is true, each second resets the count to GetUseCount. Buttons, slider and text
	/// input clear it, and selecting an item sets it again.
	/// </summary>
	bool autoCalc = true; // 自动滑动
	ProgressBarTweenProxy proxy = new ProgressBarTweenProxy();
	/// <summary>
	/// This is false while add or remove is held, so the proxy tween drives the slider and the
	/// handlers don't write countProgress.value back over it.
	/// </summary>
	bool autoFixProgressBar = true;

	public void OnAddButtonDown()
	{
		autoFixProgressBar = false;
		proxy.Slider = countProgress;
		proxy.MaxSize = MaxCount;
		proxy.Play(1);
	}

	public void OnAddButtonUp()
	{
		autoFixProgressBar = true;
		proxy.Stop();
	}

	public void OnRemoveButtonDown()
	{
		autoFixProgressBar = false;
		proxy.Slider = countProgress;
		proxy.MaxSize = MaxCount;
		// One item's share of the slider, for example 0.25 when MaxCount is 4.
		float v = 1.0f / MaxCount;
		proxy.Play(-1,v);
	}

	public void OnRemoveButtonUp()
	{
		autoFixProgressBar = true;
		proxy.Stop();
	}

	#endregion


	public void OnAddButtonPress()
	{
		autoCalc = false;
		UseCount++;
	}

	public void OnRemoveButtonPress()
	{
		autoCalc = false;
		UseCount--;
	}

	public long JobId {
		get {
			return m_JobId;
		}
		set {
			m_JobId = value;
		}
	}

	/// <summary>
	/// 是否可以使用全部免费
	/// </summary>
	public bool CanFreeSpeedup()
	{
		switch(mTimerType)
		{
			case TimerType.TIMER_CONSTRUCT:
			case TimerType.TIMER_UPGRADE:
			case TimerType.TIMER_DESTRUCT:
				{
					return true;
				}
			default:
				{
					return false;
				}
		}
	}

	/// <summary>
	/// Expects orgParam to be a Parameter. Handlers are attached before UpdateUI, because an empty
	/// list detaches them again inside FirstInsterItems.
	/// </summary>
	public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);
		AddEventHandler();
		var param = orgParam as Parameter;
		JobId = param.jobId;
		this.speedupType = param.speedupType;
		this.mTimerType = param.timerType;
		this.mTarBC = param.tarBC;
		UpdateUI();
	}

	public override void OnHide (UIControler.UIParameter orgParam)
	{
		base.OnHide (orgParam);
		Clear();
		RemoveEventHandler();
	}

	void Clear()
	{
		group.Clear();
		speedUpItems.Clear();
		scroll.ResetPosition();
	}

	/// <summary>
	/// When items exist, the first icon is selected and the scroll view is hidden while icons are
	/// created. When the list is empty, the count controls and button are hidden, every handler is
	/// removed, and only SecondHanlder stays subscribed. The bar keeps updating, but the popup no
	/// longer auto-closes or reacts to item changes.
	/// </summary>
	void FirstInsterItems()
	{
		var list = GetIconDatas();
		NGUITools.SetActive(normalatip.gameObject, false);

		if(list.Count > 0)
		{
			NGUITools.SetActive(scroll.gameObject,false);
			group.CreateIcon(list);
			var icons = group.TotalIcons;
			for(int i = 0 ; i < icons.Count ; i++)
			{
				var item = icons[i] as SpeedUpItem;
				var data = icons[i].data as IconData;
				// Data holds the item's internalId, which GetIconData sets.
				item.Item_Id = (int)data.Data;
				item.Selected = (i == 0);
				if(i == 0) selectedItem = (int)data.Data;
				item.OnSelectedDelegate = OnItemClickHandler;
				speedUpItems.Add(item.Item_Id,item);
			}
			OnItemClickHandler(selectedItem);
			NGUITools.SetActive(scroll.gameObject,true);
			// Scroll position is reset again after a 0.002 s delay, on top of the reset in Clear.
			Utils.ExecuteInSecs(0.002f, () => {
				scroll.ResetPosition();
			});
			// Sets the scroll arrows for the starting position.
			onDragFinished();
		}
		else
		{ 
            string tip = ScriptLocalization.Get("speedup_no_one_itemtip", false);
			NGUITools.SetActive(normalatip.gameObject, true);
			NGUITools.SetActive(countContent,false);
			NGUITools.SetActive(useButton.gameObject,false);
			RemoveEventHandler();
			Oscillator.Instance.secondEvent += SecondHanlder;
		}
	} 

	void SecondHanlder(int time)
	{
		RefreshTimeBar();
	}

	/// <summary>
	/// Re-syncs every icon's highlight to the chosen id. CalcItem(true, true) then resets the count
	/// to MaxCount and plays the animation.
	/// </summary>
	void OnItemClickHandler(int item_id)
	{
		var list = group.TotalIcons;
		selectedItem = item_id;
		for(int i = 0 ; i < list.Count ; i++)
		{
			var item = list[i] as SpeedUpItem;
			var data = list[i].data as IconData;
			item.Item_Id = (int)data.Data;
			item.Selected = (item.Item_Id == item_id);
		}
		RefreshTimeBar();
		CalcItem(true, true);
		autoCalc = true;
	}

	void OnFree()
	{
		NGUITools.SetActive(countContent,false);
		buttonLabel.text = ScriptLocalization.Get("id_upcase_free", false);
	}
 
	/// <summary>
	/// The bar shows elapsed fraction: Duration 600 and LeftTime 150 give 1 - 0.25 = 0.75.
	/// </summary>
	void RefreshTimeBar()
	{
		JobHandle job = JobManager.Instance.GetJob(m_JobId);
		if(job != null)
		{
			var f = ((float)job.LeftTime() / (float)job.Duration());
			f = 1-f;
			timeProgress.value = f;
			timeprogressLabel.text = Utils.FormatTime1(job.LeftTime());
		}
		NGUITools.SetActive(freetimeLabel.gameObject,GetFreeTime() > 0);
		freetimeLabel.text = Utils.FormatTime1(GetFreeTime());
	}

	int GetFreeTime()
	{
		if(CanFreeSpeedup())
		{
			return CityManager.inst.GetFreeSpeedUpTime();
		}
		return 0;
	}

	/// <summary>
	/// For example, LeftTime 400 with 300 free seconds gives 100. The result can be negative, and
	/// callers treat anything at or below 0 as covered by free time.
	/// </summary>
	int GetRemainTime()
	{
		JobHandle job = JobManager.Instance.GetJob(m_JobId);
		if(job != null)
		{
			if(CanFreeSpeedup())
			{
				var remain = job.LeftTime() - GetFreeTime();
				return remain;
			}
			else
			{
				return job.LeftTime();
			}
		}
		return 0;
	}

	// 使用免费时间
	public void UseFree()
	{
		JobHandle job = JobManager.Instance.GetJob(m_JobId);
		long tmpId = m_JobId;
		if(job != null)
		{
		
			if(CanFreeSpeedup())
			{
				var remain = job.LeftTime() - GetFreeTime();
				if(remain <= 0)
				{
					CityTimerbar bar = mTarBC.GetComponentInChildren<CityTimerbar>();
					if(null != bar)
					{
						bar.OnFreeBtnPressed();
					}
				}
			}
		}
		OnCloseHandler();
	}


	/// <summary>
	/// Sorted ascending by configured Value.
	/// </summary>
	List<IconData> GetIconDatas()
	{
		List<IconData> list = new List<IconData>();
		var items = ItemBag.Instance.GetSpeedUpItems();
		items.Sort(CompareItem);

		for(int i = 0 ; i < items.Count ; i++)
		{
			list.Add(GetIconData(items[i]));
		}

		return list;
	}


	IconData GetIconData(ConsumableItemData a)
	{
		var item = ConfigManager.inst.DB_Items.GetItem(a.internalId);
		// The labels are the item name and the owned quantity.
		return new IconData(item.ImagePath,new string[] { item.LocName, a.quantity.ToString() }) { Data = a.internalId };
	}

	int CompareItem(ConsumableItemData a,ConsumableItemData b)
	{
		var ia = ConfigManager.inst.DB_Items.GetItem(a.internalId);
		var ib = ConfigManager.inst.DB_Items.GetItem(b.internalId);
		return ia.Value.CompareTo(ib.Value);
	}

	/// <summary>
	/// A positive GetRemainTime implies the job was found, so job is non-null here. The local id is
	/// sent when the server id is 0. The count is capped at what the player owns.
	/// </summary>
	public void UseItem()
	{
		if(GetRemainTime() > 0)
		{
			if(UseCount == 0) 
			{
				return;
			}
			Hashtable postData = new Hashtable();
			JobHandle job = JobManager.Instance.GetJob(m_JobId);
			long tmpId = m_JobId;
			postData["job_id"] = job.ServerJobID == 0 ? tmpId : job.ServerJobID;
			//动态适配类型
			postData["type"] = speedupType.ToString();

			var count = ItemBag.Instance.GetItemCount(selectedItem);
			if(count >= UseCount)
			{
				ItemBag.Instance.UseItem(selectedItem,UseCount,postData,null);
			}			
			else
			{
				ItemBag.Instance.UseItem(selectedItem,count,postData,null);
			}
		}
		else
		{
			OnFree();
		}
	}

	void UpdateUI()
	{
		Clear();
		FirstInsterItems();
	}

	/// <summary>
	/// Only updates the quantity label of an existing icon. Removed items trigger a full rebuild
	/// through OnRemoveItemHandler instead.
	/// </summary>
	void OnDataChangeHandler(int item_id)
	{
		var item = DBManager.inst.DB_Item.Get(item_id);
		var count = ItemBag.Instance.GetItemCount(item_id);
		if(item != null && count > 0)
		{
			var config = ConfigManager.inst.DB_Items.GetItem(item_id);
			if(speedUpItems.ContainsKey(item_id))
			{
				speedUpItems[item_id].SetData(config.ImagePath,new string[] { config.LocName, ItemBag.Instance.GetItemCount(item_id).ToString() });
			}
			RefreshTimeBar();
		}
	}


	/// <summary>
	/// Closes the popup once free time or used items have covered the job.
	/// </summary>
	void OnSecondeHandler(int time)
	{
		RefreshTimeBar();

		if(autoCalc)
		{
			UseCount = GetUseCount();
		}
		long value = GetRemainTime ();

		if(value <= 0) 
			OnCloseHandler();
	}

	/// <summary>
	/// Empty or non-numeric input becomes 1 and is capped at MaxCount. For example, typing 10 with
	/// MaxCount 4 rewrites the field to 4, moves the slider to 1.0 and shows 4 × Value.
	/// </summary>
	public void OnTextInputChange()
	{
		if(selectedItem <= 0) return;
		var inputValue = 1;
		if(inputLabel.value != string.Empty && !int.TryParse(inputLabel.value,out inputValue))
		{
			inputValue = 1;
		}
		// 关闭自动滑动
		autoCalc = false;
		// 计算需要时间
		var remain = GetRemainTime();
		var item = ConfigManager.inst.DB_Items.GetItem(selectedItem);
		var require = Require;
		var maxCount = MaxCount;

		inputValue = Mathf.Min(inputValue,maxCount);
		var slideValue = (float)inputValue / maxCount;

		if(slideValue > 1) slideValue = 1;
		if(autoFixProgressBar)
			countProgress.value = slideValue;
		inputLabel.value = inputValue.ToString();
		var f = item.Value * inputValue;
		normalTime.text = Utils.FormatTime1((int)f);
	}

	/// <summary>
	/// Items needed to cover the remaining time, with a minimum of 1. Remain 3700 and Value 3600
	/// gives 1. If there is a remainder and Param1 is "0", it rounds up to 2. Remain below Value
	/// returns 1 straight away.
	/// </summary>
	int Require
	{
		get{
			var remain = GetRemainTime();
			var item = ConfigManager.inst.DB_Items.GetItem(selectedItem);
			int require = (int)(remain / item.Value);
			if (require == 0) {
				return 1;
			}
			bool hasModulus = false;
			if(remain % item.Value > 0 && item.Param1 == "0")
			{
				hasModulus = true;
			}
			if(hasModulus)
			{
				require++;
			}
			return require;
		}
	}

	/// <summary>
	/// Snaps the slider to whole counts: MaxCount 4 with the slider at 0.6 gives round(2.4) = 2,
	/// which moves the slider to 0.5. This writes _useCount directly, bypassing the UseCount
	/// bounds.
	/// </summary>
	public void OnProgressBarChange()
	{
		if(selectedItem <= 0) return;
		// 关闭自动滑动
		autoCalc = false;
		// 计算必要的物品数量
		var count = countProgress.value;
		var itemCount = ItemBag.Instance.GetItemCount(selectedItem);
		var item = ConfigManager.inst.DB_Items.GetItem(selectedItem);
		var remain = GetRemainTime();
		var maxCount = MaxCount;
		var value = (int)Math.Round( (count * maxCount));
		var v = (int)(item.Value * value);
		if(autoFixProgressBar)
			countProgress.value = value/(float)maxCount;
		normalTime.text = Utils.FormatTime1((int)(v));
		inputLabel.value = value.ToString();
		_useCount = value;
	}

	/// <summary>
	/// Returns 0 when no item is selected.
	/// </summary>
	int GetUseCount()
	{
		if(selectedItem <= 0) return 0;
		var item = ConfigManager.inst.DB_Items.GetItem(selectedItem);
		var itmeCount = ItemBag.Instance.GetItemCount(selectedItem);
		var remain = GetRemainTime();
		var require = Require;
		require = Mathf.Min(itmeCount,require);
		return require;
	}

	/// <summary>
	/// The smaller of Require and the owned quantity, for example Require 5 with 3 owned gives 3.
	/// </summary>
	int MaxCount
	{
		get{
			var remain = GetRemainTime();
			var item = ConfigManager.inst.DB_Items.GetItem(selectedItem);
			var require = Require;
			var itmeCount = ItemBag.Instance.GetItemCount(selectedItem);
			return Mathf.Min(require,itmeCount);
		}
	}

	/// <summary>
	/// needClear resets the count to MaxCount. The local maxCount then holds the current count, and
	/// the slider shows count divided by MaxCount, capped at 1. For example, 2 out of 4 gives 0.5.
	/// If nothing remains, the button switches to the free state instead.
	/// </summary>
	void CalcItem(bool needClear = false, bool playAnimation = false)
	{
		var item = ConfigManager.inst.DB_Items.GetItem(selectedItem);
		var remain = GetRemainTime();
		if(remain <= 0)
		{
			OnFree();
			return;
		}
		buttonLabel.text = ScriptLocalization.Get("id_uppercase_use", false);
		var itmeCount = ItemBag.Instance.GetItemCount(selectedItem);
		var maxCount = MaxCount;
		if(needClear) _useCount = maxCount;
		maxCount = _useCount;
		 
		if(_useCount > itmeCount) _useCount = itmeCount;
		var v = (float)maxCount/(float)MaxCount;
		if(v > 1) v = 1;
		if(autoFixProgressBar)
			countProgress.value = v;
		inputLabel.value = maxCount.ToString();
		var f = item.Value * maxCount;
		normalTime.text = Utils.FormatTime1((int)f);
		if(playAnimation || autoCalc)
			PlayAnimation();
	}

	/// <summary>
	/// The first call on this instance only sets init, so the selection made when the popup first
	/// opens doesn't animate.
	/// </summary>
	void PlayAnimation()
	{
		if(!init) 
		{
			init = true; return;
		}
		animation.Play();
	}

	/// <summary>
	/// Removing a handler that isn't subscribed has no effect. The same call therefore serves both
	/// the normal close and the empty-list path.
	/// </summary>
	void RemoveEventHandler()
	{
		Oscillator.Instance.secondEvent -= OnSecondeHandler;
		Oscillator.Instance.secondEvent -= SecondHanlder;
		DBManager.inst.DB_Item.onDataUpdated -= OnDataChangeHandler;
		DBManager.inst.DB_Item.onDataRemoved -= OnRemoveItemHandler;
		scroll.onDragFinished -= onDragFinished;
	}

	/// <summary>
	/// Both arrows start hidden and appear only when the content is wider than the view. The 0.001
	/// threshold ignores tiny float offsets.
	/// </summary>
	void onDragFinished()
	{
		Vector2 pos = Utils.GetScrollViewCurrentContentSize(scroll);

		Bounds bound = scroll.bounds;
		float itemWitdh = bound.max.x - bound.min.x;
		
		NGUITools.SetActive(left.gameObject, false);
		NGUITools.SetActive(right.gameObject, false);
		
		float width = Utils.GetScrollViewSize(scroll);
		if(itemWitdh > width)
		{
			if(pos.x > 0.001f)
			{
				NGUITools.SetActive(left.gameObject, true);
				
			} 
			if(pos.y > 0.001f)
			{
				NGUITools.SetActive(right.gameObject, true);
			}
		}
	}

	/// <summary>
	/// Removal can change which icons exist, so the whole list is rebuilt.
	/// </summary>
	void OnRemoveItemHandler(int item_id)
	{
		UpdateUI();
	}

	void AddEventHandler()
	{
		scroll.onDragFinished += onDragFinished;
		Oscillator.Instance.secondEvent += OnSecondeHandler;
		DBManager.inst.DB_Item.onDataUpdated += OnDataChangeHandler;
		DBManager.inst.DB_Item.onDataRemoved += OnRemoveItemHandler;
	}

	public void OnCloseHandler()
	{
		UIManager.inst.ClosePopup(ID);
	}
}
