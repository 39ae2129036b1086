using UnityEngine;
using UI;

/// <summary>
/// Offers more of an item the player lacks: how many are owned and needed, and the shop price.
/// Use spends the owned ones (up to the need); Buy buys and uses one at the shop's price. The
/// dialog closes once the need is met.
/// </summary>
public class GetMoreItemDialog : Dialog
{
	public class Parameter : Dialog.DialogParameter
	{
		public ShopStaticInfo shopInfo;
		public double needed;
	}

	public UILabel itemName;
	public UILabel ownedCount;
	public UILabel price;
	public UIButton useButton;

	private ShopStaticInfo _shopInfo;
	private double _needed;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		Parameter param = orgParam as Parameter;
		_shopInfo = param.shopInfo;
		_needed = param.needed;
		itemName.text = ConfigManager.inst.DB_Items.GetItem(_shopInfo.Item_InternalId).LocName;
		price.text = Utils.FormatThousands(ItemBag.Instance.GetShopItemPrice(_shopInfo.ID).ToString());
		Refresh();
	}

	private int Owned
	{
		get
		{
			return ItemBag.Instance.GetItemCountByShopID(_shopInfo.ID);
		}
	}

	private void Refresh()
	{
		ownedCount.text = Owned + "/" + _needed;
		useButton.isEnabled = Owned > 0;
	}

	public void OnUsePressed()
	{
		int count = (int)System.Math.Min(Owned, System.Math.Ceiling(_needed));
		if (count <= 0)
		{
			return;
		}
		ItemBag.Instance.UseItemByShopItemID(_shopInfo.ID, null, (ret, data) => OnUsed(ret, count), count);
	}

	public void OnBuyPressed()
	{
		ItemBag.Instance.BuyAndUseShopItem(_shopInfo.ID, null, (ret, data) => OnUsed(ret, 1), 1);
	}

	private void OnUsed(bool ret, int count)
	{
		if (!ret)
		{
			return;
		}
		_needed -= count;
		if (_needed <= 0)
		{
			UIManager.inst.CloseDlg(null);
		}
		else
		{
			Refresh();
		}
	}
}
