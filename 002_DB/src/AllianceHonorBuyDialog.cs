/*
 * Popup for buying a quantity of one alliance store item with the player's own honor. It works
 * like the fund purchase popup, but SetPurchaseCount caps the count both by what the honor balance
 * can pay and by the stock in the AllianceStoreData passed in the Parameter. OnBuy closes the
 * popup, starts listening for item table changes and sends the request; when the bought item's
 * entry changes, a reward collection animation shows the bought count.
 */
using System;
using System.Collections;
using UI;
using DB;
public class AllianceHonorBuyDialog : Popup
{
	public UILabel m_ItemName;
	public UILabel m_ItemDesc;
	public UILabel m_HonorPrice;
	public UITexture m_ItemIcon;
	public UITexture m_HonorIcon;
	public UISlider m_Slider;
	public UIInput m_Input;
	public UIButton m_BuyButton;

	private Parameter m_Parameter;
	private int m_PurchaseCount;
	private EventDelegate onSliderChanged;
	private EventDelegate onInputChanged;
	
	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);

        m_Parameter = orgParam as Parameter;
		m_ItemName.text = m_Parameter.allianceShopInfo.Name;
		m_ItemDesc.text = m_Parameter.allianceShopInfo.Description;
        BuilderFactory.Instance.HandyBuild(m_ItemIcon, m_Parameter.allianceShopInfo.ImageIconPath);
		BuilderFactory.Instance.HandyBuild(m_HonorIcon, "Texture/Alliance/alliance_honor");
		// Set before the handlers are attached so its writes to the slider and input do not
		// trigger them; clearing first avoids duplicate handlers across shows.
		SetPurchaseCount(0);

		onSliderChanged = new EventDelegate(OnSliderChanged);
		onInputChanged = new EventDelegate(OnInputChanged);
		m_Input.onChange.Clear();
		m_Slider.onChange.Clear();
		m_Input.onChange.Add(onInputChanged);
		m_Slider.onChange.Add(onSliderChanged);

		AllianceManager.Instance.onLeave += OnLeave;
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		AllianceManager.Instance.onLeave -= OnLeave;
	}

	private void OnLeave()
	{
		OnCloseButtonClick();
	}
	
	public void OnSliderChanged()
	{
		int price = m_Parameter.allianceShopInfo.HonorPrice;
		int amount = (int)PlayerData.inst.userData.currency.honor;
		int maxCount = amount / price;
		// The slider spans the smaller of the affordable and the stocked units, matching the limit
		// in SetPurchaseCount.
		maxCount = Math.Min(m_Parameter.allianceStoreData.quantity, maxCount);
		m_Slider.onChange.Clear();
		SetPurchaseCount((int)Math.Round(maxCount * m_Slider.value));
		m_Slider.onChange.Add(onSliderChanged);
	}

	public void OnInputChanged()
	{
		int count = 0;
		int.TryParse(m_Input.value, out count);
		m_Input.onChange.Clear();
		SetPurchaseCount(count);
		m_Input.onChange.Add(onInputChanged);
	}

	public void OnSubstract()
	{
		SetPurchaseCount(m_PurchaseCount - 1);
	}

	public void OnAdd()
	{
		SetPurchaseCount(m_PurchaseCount + 1);
	}

	public void OnBuy()
	{
		OnCloseButtonClick();

		// Subscribed before sending so item table changes that arrive before the reply reach
		// OnItemChanged; the reply callback unsubscribes whether or not the purchase succeeded.
		DB.DBManager.inst.DB_Item.onDataChanged += OnItemChanged;

		Hashtable postData = new Hashtable();
		postData["internalId"] = m_Parameter.allianceShopInfo.internalId;
		postData["quantity"] = m_PurchaseCount;
		MessageHub.inst.GetPortByAction("AllianceStore:buyAllianceStoreItem").SendRequest(postData, (bool ret, object data) => {
			if(!ret)
			{
				UIManager.inst.toast.Show("Failed to purchase!");
			}
			DB.DBManager.inst.DB_Item.onDataChanged -= OnItemChanged;
		}, true);
	}

	private void OnItemChanged(int itemId)
	{
		// Changes to other items are ignored. m_PurchaseCount still holds the count that was sent,
		// so the animation shows that number.
		if (m_Parameter.allianceShopInfo.ItemId == itemId)
		{
			ItemStaticInfo staticInfo = ConfigManager.inst.DB_Items.GetItem(itemId);
			ItemRewardInfo.Data data = new ItemRewardInfo.Data();
			data.icon = staticInfo.ImagePath;
			data.count = m_PurchaseCount;
			RewardsCollectionAnimator.Instance.items.Clear();
			RewardsCollectionAnimator.Instance.items.Add(data);
			RewardsCollectionAnimator.Instance.CollectItems(true);
		}
	}
	
	public void OnCloseButtonClick()
	{
        UIManager.inst.ClosePopup(ID);
	}
	
	private void SetPurchaseCount(int count)
	{
		int price = m_Parameter.allianceShopInfo.HonorPrice;
		int amount = (int)PlayerData.inst.userData.currency.honor;
		int maxCount = amount / price;
		// Example: honor 900 at price 100 allows 9, but a stock quantity of 4 caps maxCount at 4;
		// a request of 6 becomes 4 and costs 400.
		maxCount = Math.Min(m_Parameter.allianceStoreData.quantity, maxCount);
		m_PurchaseCount = Math.Max(1, Math.Min(count, maxCount));
		int cost = m_PurchaseCount * price;
		m_HonorPrice.text = Utils.FormatThousands(cost.ToString());
        m_BuyButton.isEnabled = m_PurchaseCount > 0;
        m_Slider.value = (maxCount > 0 ? ((float)m_PurchaseCount / maxCount) : 0.0f);
        m_Input.value = m_PurchaseCount.ToString();
	}

	public class Parameter : Popup.PopupParameter
	{
		public AllianceShopInfo allianceShopInfo;
		public DB.AllianceStoreData allianceStoreData;
	}
}
