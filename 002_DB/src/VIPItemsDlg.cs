/*
 * Dialog listing purchasable VIP items, one pooled VIPListItem row per current shop entry, sorted
 * by price. OnShow subscribes to job creation and builds the rows. OnClose returns rows to the
 * pool and unsubscribes, so each show and close stay balanced. A new VIP job sends the player back
 * to the previous dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using System;
using UI;

public class VIPItemsDlg : Dialog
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
		// The pool clones itemPrefab under this object, so itemPrefab must be assigned before
		// Awake.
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
		// The scroll view is hidden while rows are added. ResetTabel shows it again after the grid
		// is laid out.
		scrollView.gameObject.SetActive(false);
		List<ItemStaticInfo> vipItems = ItemBag.Instance.GetVIPItems();
		vipItems.Sort(CompareItem);
		for(int i = 0; i < vipItems.Count; i++){
			ItemStaticInfo item = vipItems[i];
			List<ShopStaticInfo> shopItems = ItemBag.Instance.GetCurrentSaleShopItemsByItem_InternalId(item.internalId);
			// An item with several shop entries gets one row each, and an item with none gets no
			// row.
			CreateBoostListItem(shopItems);
		}     	
        title.text = ScriptLocalization.Get("VIP", false);   
        ResetTabel();	
	}

	/// <summary>
	/// Orders items by the price of each one's first current shop entry, ascending. An item with no
	/// entry counts as 0, so prices 500, none and 200 sort as none, 200, 500.
	/// </summary>
	int CompareItem(ItemStaticInfo a, ItemStaticInfo b){
		List<ShopStaticInfo> shopItemsA = ItemBag.Instance.GetCurrentSaleShopItemsByItem_InternalId(a.internalId);
		List<ShopStaticInfo> shopItemsB = ItemBag.Instance.GetCurrentSaleShopItemsByItem_InternalId(b.internalId);
		int priceA = 0;
		int priceB = 0;
		if(shopItemsA.Count > 0){
			priceA = ItemBag.Instance.GetShopItemPrice(shopItemsA[0].ID);
		}
		if(shopItemsB.Count > 0){
			priceB = ItemBag.Instance.GetShopItemPrice(shopItemsB[0].ID);
		}
		return priceA.CompareTo(priceB);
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
		// The grid is repositioned before the scroll reset so the reset works on the new layout.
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
		// The template is switched on only while cloning, so the clone starts active. It is
		// switched off again so the template itself stays hidden.
		itemPrefab.gameObject.SetActive(true);
		GameObject go = pools.AddChild(grid.gameObject);	    
		VIPListItem it = NGUITools.AddMissingComponent<VIPListItem>(go);	    
		it.SetShopItem(shopInfo);
		// Passing a null item makes the row resolve its item from the shop entry set just above,
		// so SetShopItem must come first.
		it.SetItem(info, null);
		itemPrefab.gameObject.SetActive(false);
		this.items.Add(it);
	}

	void Clear() {
		// Each row is deactivated and has its handlers and icon released. It then goes back to the
		// pool for the next show.
		foreach (VIPListItem item in this.items) {
			item.gameObject.SetActive(false);
            item.Clear();
			this.pools.Release(item.gameObject);
        }
		this.items.Clear();
		JobManager.Instance.OnJobCreated -= OnJobCreated;	    
    }
}
