using System;
using System.Collections;
using UnityEngine;
using UI;

/// <summary>
/// Confirms one use of an item for a task, under the caller's title and button text. With the item
/// owned the button uses one; without, it buys one at the shop's price and uses it at once. param
/// goes with the request as what the use needs. The caller's callback hears the answer, and the
/// popup closes on success.
/// </summary>
public class UseOrBuyAndUseItemPopup : Popup
{
	public class Parameter : Popup.PopupParameter
	{
		public string titleText;
		public string btnText;
		public Hashtable param;
		public ItemStaticInfo itemStaticInfo;
		public Action<bool, object> callback;
	}

	public UILabel titleLabel;
	public UILabel btnLabel;
	public UITexture itemIcon;
	public UILabel itemName;
	public UILabel itemDesc;
	public UILabel ownLabel;
	public UILabel priceLabel;
	public GameObject priceRoot;

	private Parameter m_Parameter;
	private ShopStaticInfo m_Shop;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		m_Parameter = orgParam as Parameter;
		ItemStaticInfo item = m_Parameter.itemStaticInfo;
		m_Shop = ConfigManager.inst.DB_Shop.GetShopInfoByItemInternalId(item.internalId);
		titleLabel.text = m_Parameter.titleText;
		btnLabel.text = m_Parameter.btnText;
		itemName.text = item.LocName;
		itemDesc.text = item.LocDescription;
		BuilderFactory.Instance.HandyBuild(itemIcon, item.ImagePath);
		UpdateUI();
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		BuilderFactory.Instance.Release(itemIcon);
		base.OnHide(orgParam);
	}

	private int Owned
	{
		get { return ItemBag.Instance.GetItemCount(m_Parameter.itemStaticInfo.internalId); }
	}

	private int Price
	{
		get { return m_Shop == null ? 0 : ItemBag.Instance.GetShopItemPrice(m_Shop.internalId); }
	}

	private void UpdateUI()
	{
		int owned = Owned;
		ownLabel.text = owned.ToString();
		priceRoot.SetActive(owned <= 0);
		Utils.SetPriceToLabel(priceLabel, Price);
	}

	public void OnConfirmClick()
	{
		if (Owned > 0)
		{
			ItemBag.Instance.UseItem(m_Parameter.itemStaticInfo.internalId, 1, m_Parameter.param, OnResult);
			return;
		}
		if (Price > PlayerData.inst.hostPlayer.Currency)
		{
			Utils.ShowNotEnoughGoldTip();
			return;
		}
		ItemBag.Instance.BuyAndUseShopItem(m_Shop == null ? null : m_Shop.ID, m_Parameter.param, OnResult, 1);
	}

	public void OnCloseClick()
	{
		UIManager.inst.ClosePopup(ID);
	}

	private void OnResult(bool ret, object data)
	{
		if (m_Parameter.callback != null)
		{
			m_Parameter.callback(ret, data);
		}
		if (ret)
		{
			UIManager.inst.ClosePopup(ID);
		}
	}
}
