/*
 * One row in the honor tab of the alliance store, pairing an AllianceStoreData entry, which holds
 * the stock, with the AllianceShopInfo config found through its item id. A click opens
 * AllianceHonorBuyDialog with both when the player's honor covers one unit; otherwise it shows a
 * toast.
 */
using UnityEngine;
using UI;
using DB;

public class AllianceStoreHonorItem : MonoBehaviour
{
    public UITexture m_ItemIcon;
    public UILabel m_ItemPrice;
    public UILabel m_ItemName;
    public UILabel m_ItemQuantity;

    private AllianceStoreData m_StoreData;
    private AllianceShopInfo m_ShopInfo;

    public void SetData(AllianceStoreData allianceStoreData)
    {
        m_StoreData = allianceStoreData;
        // The key's itemId is looked up as the shop entry's internal id.
        m_ShopInfo = ConfigManager.inst.DB_AllianceShop.GetByInternalId(allianceStoreData.dataKey.itemId);
        UpdateUI();
    }

    public void UpdateUI()
    {
        BuilderFactory.Instance.HandyBuild(m_ItemIcon, m_ShopInfo.ImageIconPath);
        m_ItemName.text = m_ShopInfo.Name;
        m_ItemPrice.text = Utils.FormatThousands(m_ShopInfo.HonorPrice.ToString());
        m_ItemPrice.color = CanBuy() ? new Color(0.95686275f, 0.7921569f, 0.003921569f) : Color.red;
        m_ItemQuantity.text = Utils.FormatThousands(m_StoreData.quantity.ToString());
    }

    public void OnItemClick()
    {
        if (CanBuy())
        {
			AllianceHonorBuyDialog.Parameter param = new  AllianceHonorBuyDialog.Parameter();
			param.allianceShopInfo = m_ShopInfo;
			param.allianceStoreData = m_StoreData;
            UIManager.inst.OpenPopup("AllianceHonorBuyDialog", param);
        }
        else
        {
            UIManager.inst.toast.Show("Insufficient Alliance Honor!");
        }
    }

    private bool CanBuy()
    {
        // Honor here is the player's own currency, not an alliance balance.
        return m_ShopInfo.HonorPrice <= PlayerData.inst.userData.currency.honor;
    }
}
