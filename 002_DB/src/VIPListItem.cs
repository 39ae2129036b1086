/*
 * One shop row for a VIP-related item, showing name, description, owned count, icon and price. It
 * shows the buy button when none are owned and the use button otherwise. Dialogs call SetShopItem,
 * then SetItem, and the first SetItem registers data and button handlers. Clear removes them so a
 * pooled row can be reused. While a limited-time discount runs, a per-tick handler keeps the price
 * label current.
 */
using UnityEngine;
using I2.Loc;
using System;
using DB;
using UI;

public class VIPListItem : MonoBehaviour
{
    public UILabel itemName;
    public UITexture itemIcon;
    public UILabel itemDesc;
    public UILabel ownNum;
    public UIButton buyBtn;
    public UIButton useBtn;
    public UILabel itemPrice;
    public Texture missingIcon;

    private ShopStaticInfo shopInfo;
	private ItemStaticInfo item;
	/// <summary>
	/// Keeps the per-tick price subscription to at most one until RemoveEventHandler runs.
	/// </summary>
	private bool isAddedEventHandler = false;
	/// <summary>
	/// Stops repeated SetItem calls on the same row from subscribing twice. RemoveEventHandler
	/// resets it.
	/// </summary>
	private bool isInit = false;
	System.Action callback;

    public void SetItem(ItemStaticInfo info,System.Action callback)
    {
		// A null info makes UpdateUI look the item up again from shopInfo, so a reused row does
		// not keep showing its previous item.
		item = info;
		this.callback = callback;
        UpdateUI();
		if(!isInit){
			isInit = true;
			AddEventHandler();
		}
    }
	
    public void SetShopItem(ShopStaticInfo info)
    {
        shopInfo = info;
    }
    
    private void AddEventHandler()
    {
		DBManager.inst.DB_Item.onDataChanged += OnItemChangeHandler;
		DBManager.inst.DB_Item.onDataRemoved += OnItemChangeHandler;		
        EventDelegate.Add(buyBtn.onClick, OnBuyHandler);
        EventDelegate.Add(useBtn.onClick, OnUseItemHandler);
    }
    
    void OnBuyHandler()
    {        
        int price = ItemBag.Instance.GetShopItemPrice(shopInfo.ID);
        // If currency is short, the gold tip is shown and no popup opens. Currency equal to the
        // price is enough.
        if(price > PlayerData.inst.hostPlayer.Currency)
        {
            Utils.ShowNotEnoughGoldTip();
            CloseWindow();
            return;
        }
        
        ItemUseOrBuyPopup.Parameter p = new ItemUseOrBuyPopup.Parameter();
        p.shop_id = this.shopInfo.internalId;
        UIManager.inst.OpenPopup("ItemUseOrBuyPopup", p);
    }

	private void BuyAndUserConfirmHandler(){
		int price = ItemBag.Instance.GetShopItemPrice(shopInfo.Item_InternalId);
		if (PlayerData.inst.hostPlayer.Currency < price){
			Utils.ShowNotEnoughGoldTip();
			return;
		}

		ItemUseOrBuyPopup.Parameter p = new ItemUseOrBuyPopup.Parameter();
		p.shop_id = this.shopInfo.internalId;
		UIManager.inst.OpenPopup("ItemUseOrBuyPopup", p);
	}

    void OnUseItemHandler()
	{	
		ItemUseOrBuyPopup.Parameter p = new ItemUseOrBuyPopup.Parameter();
		p.shop_id = this.shopInfo.internalId;	
		p.type = ItemUseOrBuyPopup.Parameter.Type.UseItem;
		UIManager.inst.OpenPopup("ItemUseOrBuyPopup", p);
	}
	
	void BackConfirm()
    {       
        // Uses one unit. OnUseOrBuyCallback runs the stored callback only on success, and only if
        // one was given.
        ItemBag.Instance.UseItem(item.ID,null,OnUseOrBuyCallback, 1);
        CloseWindow();
    }

    void OnUseOrBuyCallback(bool ret,object data)
    {
        if (ret)
        {
            if (callback != null)
            {
                callback();
            }
        }
    }

    void CloseWindow()
    {
    }
    
    void OnItemChangeHandler(int internalId)
    {
        // Item database events fire for all items, so only changes to this row's item trigger a
        // refresh.
        if (internalId == item.internalId)
        {
            UpdateUI();
        }
    }
    
    void UpdateUI()
    {
        if (item == null)
        {
            item = ConfigManager.inst.DB_Items.GetItem(shopInfo.Item_InternalId);
        }
        ConsumableItemData data = DBManager.inst.DB_Item.Get(item.internalId);
        int num = (int)(ItemBag.Instance.GetItemCount(item.internalId));
        ownNum.text = string.Format("x{0}", num);
        string itemLocName = ScriptLocalization.Get(item.Loc_Name_Id, false);
        string itemDescription = ScriptLocalization.Get(item.Loc_Description_Id, false);
        itemName.text = itemLocName;
        itemDesc.text = itemDescription;
        // The icon path is built from the item's ID, so ID 1001 gives "Texture/ItemIcons/1001".
        string path = string.Format("Texture/ItemIcons/{0}", item.ID);
        BuilderFactory.Instance.HandyBuild(itemIcon, path, null, true);
        // The price label is written only when none are owned, since only the buy button is shown
        // then. A shop Price of zero or less shows the free text.
        if(num <= 0){
			if(shopInfo.Price <= 0){
				itemPrice.text = ScriptLocalization.Get("shop_buy_free", false);
			}else{
				Utils.SetPriceToLabel(itemPrice,ItemBag.Instance.GetShopItemPrice(shopInfo.ID));
			}			
		}
        if (num > 0)
        {
            ownNum.color = ItemStore.NonZeroColor;
            buyBtn.gameObject.SetActive(false);
            useBtn.gameObject.SetActive(true);
        }
        else
        {
            ownNum.color = ItemStore.ZeroColor;
            buyBtn.gameObject.SetActive(true);
            useBtn.gameObject.SetActive(false);
        }
		// Subscribes to per-tick updates only when a limited-time discount is set and its end time
		// is still ahead of server time.
		if(shopInfo != null && shopInfo.Discount_In_Limit_Time != 0 && shopInfo.Limit_Discount_End_Time > NetServerTime.inst.ServerTimestamp && !isAddedEventHandler){
			isAddedEventHandler = true;
			Oscillator.Instance.updateEvent += Process;
		}
    }
	
	void Process(double time){
		// Recomputes the price on every tick so the label follows GetShopItemPrice while the
		// discount runs.
		if (shopInfo.Price <= 0){
			itemPrice.text = ScriptLocalization.Get("shop_buy_free", false);
		}else{
			itemPrice.text = ItemBag.Instance.GetShopItemPrice(shopInfo.ID).ToString();
		}
	}
	

	private void RemoveEventHandler(){
		DBManager.inst.DB_Item.onDataChanged -= OnItemChangeHandler;
		DBManager.inst.DB_Item.onDataRemoved -= OnItemChangeHandler;
		EventDelegate.Remove(buyBtn.onClick, OnBuyHandler);
		EventDelegate.Remove(useBtn.onClick, OnUseItemHandler);
		// Clearing isInit lets the next SetItem on a reused row register its handlers again.
		isInit = false;
		if(isAddedEventHandler){
			isAddedEventHandler = false;
			Oscillator.Instance.updateEvent -= Process;
		}	
	}

	public void Clear() {
        RemoveEventHandler();
        BuilderFactory.Instance.Release(itemIcon);
	}
}
