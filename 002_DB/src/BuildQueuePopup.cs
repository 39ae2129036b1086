/*
 * Offers extra build-queue time from one fixed shop item, multiplied by a purchase count. Opening
 * shows either the limit panel with the needed and remaining time strings or the normal panel,
 * then draws the effect and gold cost, colouring the cost red when the player's currency is short.
 * Buying checks the cost again, then buys and uses the item and closes.
 */
using UnityEngine;
using UI;
using System.Collections.Generic;

public class BuildQueuePopup : Popup
{
    public List<BuildQueueShopItem> shopItems;
    public GameObject normal;
    public GameObject buildLimit;

    public UILabel needTime;
    public UILabel remainTime;

    public UISprite[] checks;

    public UILabel effectTimeLabel;
    public UILabel goldCostLabel;

    /// <summary>
    /// Only entry 0 is read; every price and effect shown comes from this shop item.
    /// </summary>
    private List<string> items = new List<string>() { "shopitem_build_queue_middle" };

    /// <summary>
    /// Set on each opening: the showLimit path takes it from the parameter, the normal path uses 1.
    /// </summary>
    private int buyCount = 1;

    public class Parameter : PopupParameter
    {
        public bool showLimit;
        public string needTimeString;
        public string remainTimeString;
        public int buyCount;
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        UpdateUI(orgParam as Parameter);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(null);
    }

    public void UpdateUI(Parameter param)
    {
        // A null parameter or a false showLimit gives the normal panel with a count of 1.
        if (param != null && param.showLimit)
        {
            buildLimit.SetActive(true);
            normal.SetActive(false);
            needTime.text = param.needTimeString;
            remainTime.text = param.remainTimeString;
            buyCount = param.buyCount;
        }
        else
        {
            buildLimit.SetActive(false);
            normal.SetActive(true);
            buyCount = 1;
        }

        DrawBtn();
    }

    private void DrawBtn()
    {
        ShopStaticInfo shopInfo = ConfigManager.inst.DB_Shop.GetShopData(items[0]);
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(shopInfo.Item_InternalId);
        effectTimeLabel.text = FormatTimeDDHH((int)item.Value * buyCount);
        // Price per item times the count: a price of 500 with buyCount 3 costs 1500.
        int cost = ItemBag.Instance.GetShopItemPrice(items[0]) * buyCount;
        goldCostLabel.text = cost.ToString();
        if (cost > PlayerData.inst.hostPlayer.Currency)
            goldCostLabel.color = Color.red;
        else
            goldCostLabel.color = Color.yellow;
    }

    public void OnBuyQueueBtnClick()
    {
        // Recomputed at click time rather than read from the label, so the check uses the current
        // currency.
        int cost = ItemBag.Instance.GetShopItemPrice(items[0]) * buyCount;
        if (cost > PlayerData.inst.hostPlayer.Currency)
        {
            // The popup closes before the not-enough-gold tip is shown.
            OnCloseBtnClicked();
            Utils.ShowNotEnoughGoldTip();
            return;
        }
        ItemBag.Instance.BuyAndUseShopItem(items[0], null, null, buyCount);
        OnCloseBtnClicked();
    }

    public void OnToggleChange()
    {
    }

    /// <summary>
    /// Index of the first check sprite with alpha above zero, or 0 when none is visible.
    /// </summary>
    int SelectedIndex
    {
        get
        {
            int index = 0;
            for (int i = 0; i < checks.Length; i++)
            {
                if (checks[i].alpha > 0)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }
    }

    public void OnCloseBtnClicked()
    {
        UIManager.inst.ClosePopup(ID);
    }

    string FormatTimeDDHH(int time)
    {
        return Utils.XLAT("id_2_days") + " /";
    }
}
