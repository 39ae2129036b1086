using System;
using UnityEngine;
using UI;

/// <summary>
/// Uses or buys a chosen count of one item. It opens on an item (item_id) or a shop row (shop_id)
/// and finds the other from it. UseItem spends the owned ones, or, while none is owned, buys and
/// uses them at the shop's price; BuyItem buys them into the bag. The caller's callback hears each
/// answer, and the popup closes on success.
/// </summary>
public class ItemUseOrBuyPopup : Popup
{
	public class Parameter : Popup.PopupParameter
	{
		public enum Type
		{
			UseItem,
			BuyItem,
		}

		public int item_id;
		public int shop_id;
		public Type type;
		public Action<bool, object> onUseOrBuyCallBack;
	}

	public UITexture itemIcon;
	public UILabel itemName;
	public UILabel itemDesc;
	public UILabel ownLabel;
	public UILabel priceLabel;
	public GameObject priceRoot;
	public StandardProgressBar progress;
	public UIButton useBtn;
	public UIButton buyBtn;

	private Parameter m_Parameter;
	private ItemStaticInfo m_Item;
	private ShopStaticInfo m_Shop;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		m_Parameter = orgParam as Parameter;
		if (m_Parameter.shop_id > 0)
		{
			m_Shop = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(m_Parameter.shop_id);
			m_Item = ConfigManager.inst.DB_Items.GetItem(m_Shop.Item_InternalId);
		}
		else
		{
			m_Item = ConfigManager.inst.DB_Items.GetItem(m_Parameter.item_id);
			m_Shop = ConfigManager.inst.DB_Shop.GetShopInfoByItemInternalId(m_Item.internalId);
		}
		itemName.text = m_Item.LocName;
		itemDesc.text = m_Item.LocDescription;
		BuilderFactory.Instance.HandyBuild(itemIcon, m_Item.ImagePath);
		progress.onValueChanged += OnCountChanged;
		UpdateUI();
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		progress.onValueChanged -= OnCountChanged;
		BuilderFactory.Instance.Release(itemIcon);
		base.OnHide(orgParam);
	}

	private int Owned
	{
		get { return ItemBag.Instance.GetItemCount(m_Item.internalId); }
	}

	private bool IsBuying
	{
		get { return m_Parameter.type == Parameter.Type.BuyItem || Owned <= 0; }
	}

	/// <summary>
	/// The shop's price of one now; 0 for an item that no shop row sells.
	/// </summary>
	private int Price
	{
		get { return m_Shop == null ? 0 : ItemBag.Instance.GetShopItemPrice(m_Shop.internalId); }
	}

	private void UpdateUI()
	{
		int owned = Owned;
		bool buying = IsBuying;
		ownLabel.text = owned.ToString();
		useBtn.gameObject.SetActive(!buying);
		buyBtn.gameObject.SetActive(buying);
		priceRoot.SetActive(buying);
		progress.Init(1, buying ? MaxBuyCount() : MaxUseCount(owned));
		OnCountChanged(progress.CurrentCount);
	}

	/// <summary>
	/// As many as the player's gold pays for, and at least one, so that a short purchase meets
	/// the not-enough-gold tip; one of a free item.
	/// </summary>
	private int MaxBuyCount()
	{
		int price = Price;
		if (price <= 0)
		{
			return 1;
		}
		return Mathf.Max(1, PlayerData.inst.hostPlayer.Currency / price);
	}

	/// <summary>
	/// The owned count, held to the item's max_use_number where the item table sets one.
	/// </summary>
	private int MaxUseCount(int owned)
	{
		return m_Item.UseMaxCount > 0 ? Mathf.Min(owned, m_Item.UseMaxCount) : owned;
	}

	private void OnCountChanged(int count)
	{
		Utils.SetPriceToLabel(priceLabel, Price * count);
	}

	public void OnUseClick()
	{
		ItemBag.Instance.UseItem(m_Item.internalId, progress.CurrentCount, null, OnResult);
	}

	public void OnBuyClick()
	{
		int count = progress.CurrentCount;
		if (Price * count > PlayerData.inst.hostPlayer.Currency)
		{
			Utils.ShowNotEnoughGoldTip();
			return;
		}
		if (m_Parameter.type == Parameter.Type.BuyItem)
		{
			ItemBag.Instance.BuyShopItem(m_Shop == null ? 0 : m_Shop.internalId, count, OnResult);
		}
		else
		{
			ItemBag.Instance.BuyAndUseShopItem(m_Shop == null ? null : m_Shop.ID, null, OnResult, count);
		}
	}

	public void OnCloseClick()
	{
		UIManager.inst.ClosePopup(ID);
	}

	private void OnResult(bool ret, object data)
	{
		if (m_Parameter.onUseOrBuyCallBack != null)
		{
			m_Parameter.onUseOrBuyCallBack(ret, data);
		}
		if (ret)
		{
			UIManager.inst.ClosePopup(ID);
		}
	}
}
