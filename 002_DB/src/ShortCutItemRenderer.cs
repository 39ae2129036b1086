using UnityEngine;
using UI;

/// <summary>
/// One row of a quick item list: an item the player owns, with its count and a use button, or a
/// shop offer for one the player lacks, with its price and a buy button. The use goes through the
/// item's ItemBaseUse, as the item store's does (a running boost's replacement asks first); the buy
/// opens ItemUseOrBuyPopup, where the count is chosen and the offer is bought and used at once.
/// </summary>
public class ShortCutItemRenderer : MonoBehaviour
{
	public UITexture itemIcon;
	public UILabel itemName;
	public UILabel itemDesc;
	public UILabel ownNum;
	public UILabel itemPrice;
	public UIButton useBtn;
	public UIButton buyBtn;

	private ItemStaticInfo m_Item;
	private ShopStaticInfo m_Shop;

	public void SetItemData(int itemInternalId)
	{
		m_Item = ConfigManager.inst.DB_Items.GetItem(itemInternalId);
		m_Shop = ConfigManager.inst.DB_Shop.GetShopInfoByItemInternalId(itemInternalId);
		UpdateUI();
	}

	public void SetShopItemData(int shopInternalId)
	{
		m_Shop = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(shopInternalId);
		m_Item = ConfigManager.inst.DB_Items.GetItem(m_Shop.Item_InternalId);
		UpdateUI();
	}

	/// <summary>
	/// Drops the icon and the row's item before the row goes back to its pool.
	/// </summary>
	public void Dispose()
	{
		BuilderFactory.Instance.Release(itemIcon);
		m_Item = null;
		m_Shop = null;
	}

	/// <summary>
	/// The buttons' handlers are set anew each time, so that a pooled or cloned row calls only
	/// its own.
	/// </summary>
	private void UpdateUI()
	{
		int owned = ItemBag.Instance.GetItemCount(m_Item.internalId);
		itemName.text = m_Item.LocName;
		itemDesc.text = m_Item.LocDescription;
		ownNum.text = string.Format("x{0}", owned);
		BuilderFactory.Instance.HandyBuild(itemIcon, m_Item.ImagePath);
		useBtn.gameObject.SetActive(owned > 0);
		buyBtn.gameObject.SetActive(owned <= 0);
		if (owned <= 0 && m_Shop != null)
		{
			Utils.SetPriceToLabel(itemPrice, ItemBag.Instance.GetShopItemPrice(m_Shop.internalId));
		}
		EventDelegate.Set(useBtn.onClick, OnUseClick);
		EventDelegate.Set(buyBtn.onClick, OnBuyClick);
	}

	private void OnUseClick()
	{
		ItemBaseUse.Create(m_Item.internalId).UseItem();
	}

	/// <summary>
	/// A price above the player's gold shows the gold tip instead of the popup.
	/// </summary>
	private void OnBuyClick()
	{
		if (m_Shop == null)
		{
			return;
		}
		if (ItemBag.Instance.GetShopItemPrice(m_Shop.internalId) > PlayerData.inst.hostPlayer.Currency)
		{
			Utils.ShowNotEnoughGoldTip();
			return;
		}
		ItemUseOrBuyPopup.Parameter p = new ItemUseOrBuyPopup.Parameter();
		p.shop_id = m_Shop.internalId;
		p.type = ItemUseOrBuyPopup.Parameter.Type.UseItem;
		UIManager.inst.OpenPopup("ItemUseOrBuyPopup", p);
	}
}
