/*
 * One row in the fund tab of the alliance store, showing an AllianceShopInfo against the current
 * alliance's level and fund and the player's member permissions. UpdateUI redraws the row from
 * that state, and a click opens AllianceFundBuyDialog only when every check passes.
 */
using System.Collections.Generic;
using UnityEngine;
using UI;
using DB;
public class AllianceStoreFundItem : MonoBehaviour
{
	public UITexture m_ItemIcon;
	public UILabel m_ItemPrice;
	public UILabel m_ItemName;
	public UILabel m_LevelLimit;
	public GameObject m_PricePanel;
	public GameObject m_LockPanel;

	private AllianceShopInfo m_ShopInfo;
	
	public void SetData(AllianceShopInfo shopInfo)
	{
		m_ShopInfo = shopInfo;
		UpdateUI();
	}

    public AllianceShopInfo ShopInfo
    {
        get { return m_ShopInfo; }
    }
    
	public void UpdateUI()
	{
        BuilderFactory.Instance.HandyBuild(m_ItemIcon, m_ShopInfo.ImageIconPath);
		// A row whose required alliance level is above the alliance's level is tinted blue and
		// shows the lock panel with the requirement text instead of the price.
		m_ItemIcon.color = Locked() ? Color.blue : Color.white;
		m_ItemName.text = m_ShopInfo.Name;
		m_ItemPrice.text = Utils.FormatThousands(m_ShopInfo.FundPrice.ToString());
		// The price turns red when the alliance fund cannot cover one unit.
		m_ItemPrice.color = CanBuy() ? new Color(0.95686275f, 0.7921569f, 0.003921569f) : Color.red;
		Dictionary<string, string> para = new Dictionary<string, string>();
        para["num"] = m_ShopInfo.AllianceLevel.ToString();
        m_LevelLimit.text = I2.Loc.ScriptLocalization.GetWithPara("item_alliance_store_requirement_description", para);
        m_PricePanel.SetActive(!Locked());
        m_LockPanel.SetActive(Locked());
	}
	
	public void OnItemClick()
	{
		// Checks run in the order level, funds, permission, and only the first one that fails is
		// reported as a toast.
		if (Locked())
		{
			UIManager.inst.toast.Show(Utils.XLAT("toast_alliance_store_insufficient_level"));
		}
		else if (!CanBuy())
		{
			UIManager.inst.toast.Show(Utils.XLAT("toast_alliance_store_insufficient_funds"));
		}
		else if (!SufficientPermission())
		{
			UIManager.inst.toast.Show(Utils.XLAT("toast_alliance_store_insufficient_permission"));
		}
		else
		{
			AllianceFundBuyDialog.Parameter param = new  AllianceFundBuyDialog.Parameter();
			param.allianceShopInfo = m_ShopInfo;
			UIManager.inst.OpenPopup("AllianceFundBuyDialog", param);
		}
	}
	
	private bool CanBuy()
	{
		return m_ShopInfo.FundPrice <= PlayerData.inst.allianceData.allianceFund;
	}

	private bool Locked()
	{
		return m_ShopInfo.AllianceLevel > PlayerData.inst.allianceData.allianceLevel;
	}

	private bool SufficientPermission()
	{
		if (PlayerData.inst.allianceData == null)
			return false;
		// Permission needs the current player's own member record with store access; no record
		// means no permission.
		AllianceMemberData member = PlayerData.inst.allianceData.members.Get(PlayerData.inst.uid);
		return member != null && member.HasAllianceStoreAccess();
	}
}
