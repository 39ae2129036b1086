/*
 * Popup for buying a quantity of one alliance shop item with the alliance fund. The slider, the
 * input field and the add and subtract buttons all go through SetPurchaseCount, which clamps the
 * count to what the fund can pay and writes it back to every control. OnBuy closes the popup and,
 * if the player's member record grants store access, sends the internalId and quantity to the
 * server; a failed reply shows a toast.
 */
using System;
using System.Collections;
using UI;
using DB;
public class AllianceFundBuyDialog : Popup
{
	public UILabel m_ItemName;
	public UILabel m_ItemDesc;
	public UILabel m_FundPrice;
	public UITexture m_ItemIcon;
	public UITexture m_FundIcon;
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
		BuilderFactory.Instance.HandyBuild(m_FundIcon, "Texture/Alliance/alliance_fund");
		// The count is set before the change handlers are attached, so writing the slider and
		// input here does not call back into them; clearing first keeps repeated shows from
		// stacking duplicate handlers.
		SetPurchaseCount(0);

		onSliderChanged = new EventDelegate(OnSliderChanged);
		onInputChanged = new EventDelegate(OnInputChanged);
		m_Input.onChange.Clear();
		m_Slider.onChange.Clear();
		m_Input.onChange.Add(onInputChanged);
		m_Slider.onChange.Add(onSliderChanged);

		// Paired with the removal in OnHide; if the player leaves the alliance while the popup is
		// open, it closes.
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
		int price = m_Parameter.allianceShopInfo.FundPrice;
		int amount = PlayerData.inst.allianceData.allianceFund;
		int maxCount = amount / price;
		// The handler is detached while SetPurchaseCount writes the slider value back, so it does
		// not re-enter itself. Math.Round rounds halves to even: maxCount 5 at value 0.5 gives 2.
		m_Slider.onChange.Clear();
		SetPurchaseCount((int)Math.Round(maxCount * m_Slider.value));
		m_Slider.onChange.Add(onSliderChanged);
	}

	public void OnInputChanged()
	{
		int count = 0;
		// Unparsable text leaves count at 0, which SetPurchaseCount then raises to 1.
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
		
		if (SufficientPermission())
		{
			Hashtable postData = new Hashtable();
			postData["internalId"] = m_Parameter.allianceShopInfo.internalId;
			postData["quantity"] = m_PurchaseCount;
			MessageHub.inst.GetPortByAction("AllianceStore:addItemToStore").SendRequest(postData, (bool success, object data) => {
				if(!success)
				{
					UIManager.inst.toast.Show("Failed to purchase!");
				}
			}, true);
		}
		else
		{
			UIManager.inst.toast.Show("Insufficient Purcase Permission!");
		}
	}

	private bool SufficientPermission()
	{
		if (PlayerData.inst.allianceData == null)
			return false;
		DB.AllianceMemberData member = PlayerData.inst.allianceData.members.Get(PlayerData.inst.uid);
		return member != null && member.HasAllianceStoreAccess();
	}
	
	public void OnCloseButtonClick()
	{
		UIManager.inst.ClosePopup(ID);
	}

	private void SetPurchaseCount(int count)
	{
		int price = m_Parameter.allianceShopInfo.FundPrice;
		int amount = PlayerData.inst.allianceData.allianceFund;
		int maxCount = amount / price;
		// Example: price 200 and fund 1,050 give maxCount 5; a request of 7 becomes 5 and costs
		// 1,000, with the slider at 1.0. A request of 0 or less becomes 1.
		m_PurchaseCount = Math.Max(1, Math.Min(count, maxCount));
		int cost = m_PurchaseCount * price;
		m_FundPrice.text = Utils.FormatThousands(cost.ToString());
        m_BuyButton.isEnabled = m_PurchaseCount > 0;
        m_Slider.value = (maxCount > 0 ? ((float)m_PurchaseCount / maxCount) : 0.0f);
		m_Input.value = m_PurchaseCount.ToString();
	}

	public class Parameter : Popup.PopupParameter
	{
		public AllianceShopInfo allianceShopInfo;
	}
}
