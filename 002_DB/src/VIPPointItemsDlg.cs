/*
 * Dialog listing VIP point items, one pooled VIPListItem row per current shop entry, ordered by
 * item priority. OnShow subscribes to job creation and builds the rows. OnClose returns rows to
 * the pool and unsubscribes. A new VIP job sends the player back to the previous dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using System;
using UI;

public class VIPPointItemsDlg : Dialog
{
	public VIPListItem itemPrefab;
    public UILabel title;
    public UIGrid grid;
    public UIScrollView scrollView;

	public GameObject itemRoot;
	public BetterList<VIPListItem> items = new BetterList<VIPListItem>();
	private GameObjectPool pools = new GameObjectPool();

	void Awake() {
		itemRoot = gameObject;
		// itemPrefab must be assigned before Awake, because the pool clones it under this object.
		pools.Initialize(itemPrefab.gameObject, itemRoot);
	}

    public void OnBackBtPress()
	{
        UIManager.inst.BackToPreDlg(null, null);
    }
	
	public void OnCloseBackBtPress()
	{
        UIManager.inst.CloseDlg(null);
    }

	public override void OnOpen(UIControler.UIParameter orgParam) {
		base.OnOpen(orgParam);
	}
	
	public override void OnShow(UIControler.UIParameter orgParam) {
		base.OnShow(orgParam);
		JobManager.Instance.OnJobCreated += OnJobCreated;
		UpdateUI();		
	}
	
	public override void OnClose(UIControler.UIParameter orgParam) {
		base.OnClose(orgParam);
		Clear();
    }

	void UpdateUI() {
		// The scroll view is hidden while rows are added. ResetTabel shows it after laying out the
		// grid.
		scrollView.gameObject.SetActive(false);
		List<ItemStaticInfo> vipItems = ItemBag.Instance.GetVIPPointItems();
		vipItems.Sort(CompareItem);
		for(int i = 0; i < vipItems.Count; i++){
			ItemStaticInfo item = vipItems[i];
			List<ShopStaticInfo> shopItems = ItemBag.Instance.GetCurrentSaleShopItemsByItem_InternalId(item.internalId);
			// Adds one row per current shop entry of the item. Items with no entry add nothing.
			CreateBoostListItem(shopItems);
		}     	
        title.text = ScriptLocalization.Get("VIP POINT", false);   
        ResetTabel();	
	}

	int CompareItem(ItemStaticInfo a, ItemStaticInfo b){
		// Sorts by ascending Priority, so priorities 3, 1 and 2 list as 1, 2, 3.
		return a.Priority.CompareTo(b.Priority);
	}

	void OnJobCreated(long jobId) {
		JobHandle job = JobManager.Instance.GetJob(jobId);
		if (job) {
			JobEvent jevent = job.GetJobEvent();
			// Only a VIP job returns to the previous dialog. Other jobs are ignored.
			if (jevent == JobEvent.JOB_VIP) {
				UIManager.inst.BackToPreDlg(null, null);
			}
		}
	}

    void ResetTabel()
    {
        scrollView.gameObject.SetActive(true);
		// The grid is laid out before the scroll reset so the reset uses the new row positions.
		grid.Reposition();
        scrollView.ResetPosition();
    }

    void OnRepositionHandler()
    {
        grid.onReposition -= OnRepositionHandler;
        scrollView.ResetPosition();
    }

	void CreateBoostListItem(List<ShopStaticInfo> shopInfo)
	{
	    foreach (ShopStaticInfo info in shopInfo)
	    {
	        CreateBoostListItem(null, info);
	    }
	}

	void CreateBoostListItem(ItemStaticInfo info, ShopStaticInfo shopInfo = null)
	{
		// The template is active only while cloning, so clones start active while the template
		// stays hidden.
		itemPrefab.gameObject.SetActive(true);
		GameObject go = pools.AddChild(grid.gameObject);	    
		VIPListItem it = NGUITools.AddMissingComponent<VIPListItem>(go);	    
		it.SetShopItem(shopInfo);
		// A null item makes the row resolve it from the shop entry set just before.
		it.SetItem(info, null);
		itemPrefab.gameObject.SetActive(false);
		this.items.Add(it);
	}

	void Clear() {
		foreach (VIPListItem item in this.items) {
			// Each row releases its handlers and icon before returning to the pool.
			item.gameObject.SetActive(false);
            item.Clear();
			this.pools.Release(item.gameObject);
        }
		this.items.Clear();
		// Unsubscribing here balances the subscription added in OnShow.
		JobManager.Instance.OnJobCreated -= OnJobCreated;	    
    }
}
