/*
 * Draws one gold package from an IAPGoldInfo and buys it through PaymentManager. SetData must run
 * first, because OnBuy and UpdateUI read the stored info and callback.
 */
#pragma warning disable 169, 649

using I2.Loc;

public class IAPStoreItemRenderer : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject m_TagRoot;
    public UILabel m_TagText;
    public UITexture m_Icon;
    public UILabel m_Quantity;
    public UILabel m_Addition;
    public UILabel m_Tip;
    public UIButton m_GoodButton;
    public UIButton m_NormalButton;
    public UILabel m_GoodPrice;
    public UILabel m_NormalPrice;

    // Data Model
    private IAPGoldInfo m_GoldInfo;
    private System.Action<bool> m_Callback;

    public void SetData(IAPGoldInfo goldInfo, System.Action<bool> callback)
    {
        m_GoldInfo = goldInfo;
        m_Callback = callback;
        UpdateUI();
    }

    public void OnBuy()
    {
        PaymentManager.Instance.BuyProduct(m_GoldInfo.id, string.Empty, m_Callback);
    }

    public void UpdateUI()
    {
        // The tag row appears only for a non-empty tag, shown in upper case.
        if (!string.IsNullOrEmpty(m_GoldInfo.tag))
        {
            m_TagRoot.SetActive(true);
            m_TagText.text = m_GoldInfo.tag.ToUpper();
        }
        else
        {
            m_TagRoot.SetActive(false);
        }

        BuilderFactory.Instance.Build(m_Icon, m_GoldInfo.IconPath);
        m_Quantity.text = Utils.FormatThousands(m_GoldInfo.gold.ToString());

        bool overbalance = m_GoldInfo.IsOverbalance;
        // When IsOverbalance is true, the extra gold and a tip for the package type are shown, and
        // the highlighted button replaces the normal one. Type 1 uses iap_gold_once, type 2 uses
        // iap_gold_daily_limit, and type 0 clears the tip. Any other type leaves the previous tip
        // text in place.
        if (overbalance)
        {
            m_Addition.text = "+" + Utils.FormatThousands(m_GoldInfo.ex_gold.ToString());
            switch (m_GoldInfo.type)
            {
                case 1:
                    m_Tip.text = ScriptLocalization.Get("iap_gold_once", false);
                    break;
                case 2:
                    m_Tip.text = ScriptLocalization.Get("iap_gold_daily_limit", false);
                    break;
                case 0:
                    // Not Displayed
                    m_Tip.text = string.Empty;
                    break;
            }
        }
        else
        {
            m_Addition.text = string.Empty;
            m_Tip.text = string.Empty;
        }

        m_GoodButton.gameObject.SetActive(overbalance);
        m_NormalButton.gameObject.SetActive(!overbalance);

        // Both price labels get the same store-formatted price. When PaymentManager has no product
        // for this id, both show N/A.
        var product = PaymentManager.Instance.GetProduct(m_GoldInfo.id);
        if (product != null)
        {
            m_GoodPrice.text = product.GetFormattedPrice();
            m_NormalPrice.text = product.GetFormattedPrice();
        }
        else
        {
            m_GoodPrice.text = "N/A";
            m_NormalPrice.text = "N/A";
        }
    }
}
