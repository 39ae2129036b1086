/*
 * Displays one purchasable store package in a Unity panel and starts its purchase. SetData stores
 * the package and fills the labels: localized name, picture, gold amount, discount, time left,
 * purchase allowance and store price. Update refreshes the time left and allowance every frame;
 * both return early until SetData has run. OnBuy passes the package's pay id and id to the payload
 * singleton.
 */
using System;
using UnityEngine;
using I2.Loc;

public class IAPStorePackagePanel : MonoBehaviour
{
    public UILabel m_PackageName;
    public UITexture m_Post;
    public UILabel m_GoldCount;
    public UILabel m_Discount;
    public UILabel m_Duration;
    public UILabel m_Tip;
    public UILabel m_Price;
    private IAPStorePackage m_StorePackage;
    public int Index = -1;

    public void SetData(IAPStorePackage package)
    {
        m_StorePackage = package;
        UpdateUI();
    }

    public void OnBuy()
    {
        IAPStorePackagePayload.Instance.BuyProduct(m_StorePackage.package.pay_id, m_StorePackage.id);
    }

    private void UpdateUI()
    {
        IAPPackageInfo package = m_StorePackage.package;
        // The double negation applies Unity's object truth test, so an unassigned or destroyed
        // name label is skipped.
        if (!!m_PackageName)
        {
            m_PackageName.text = ScriptLocalization.Get(m_StorePackage.group.name, false);
        }

        BuilderFactory.Instance.HandyBuild(m_Post, m_StorePackage.group.GraphPath, null, true);

        m_GoldCount.text = ScriptLocalization.Get("id_gold", false) + " +" + Utils.FormatThousands(package.gold.ToString());
        m_Discount.text = package.discount.ToString() + "%";
        UpdateDuration();
        UpdateTimes();

        Funplus.FunplusProduct product = PaymentManager.Instance.GetProduct(m_StorePackage.package.pay_id);
        // if client can find product, it'll display store's price
        if (product != null)
        {
            m_Price.text = product.GetFormattedPrice();
        }
        else
        {
            m_Price.text = "N/A";
        }
    }

    private void UpdateDuration()
    {
        if (m_StorePackage == null)
        {
            return;
        }

        // For example, an endTime of 1000 with a server time of 940 leaves 60 seconds.
        int diff = (int)m_StorePackage.endTime - NetServerTime.inst.ServerTimestamp;
        // Expired packages show zero rather than a negative time.
        if (diff > 0)
        {
            m_Duration.text = Utils.FormatTime(diff, true);
        }
        else
        {
            m_Duration.text = Utils.FormatTime(0, true);
        }
    }

    private void UpdateTimes()
    {
        if (m_StorePackage == null)
        {
            return;
        }

        // An unbought single-purchase package shows a one-time tip; otherwise remaining over
        // total, e.g. times 3 and PurchaseCount 1 gives "2/3".
        if (m_StorePackage.PurchaseCount == 0 && m_StorePackage.package.times == 1) 
        {
            m_Tip.text = ScriptLocalization.Get("iap_gold_once", false);
        }
        else 
        {
            m_Tip.text = string.Format("{0}/{1}", m_StorePackage.package.times - m_StorePackage.PurchaseCount, m_StorePackage.package.times);
        }
    }

    /// <summary>
    /// Refreshing each frame keeps the countdown and count current without another SetData call.
    /// </summary>
    void Update()
    {
        UpdateDuration();
        UpdateTimes();
    }
}
