/*
 * Uses a boost item, asking first when its boost is already running. The item's boost config is
 * looked up; if a boost of that type has started, a confirm popup appears whose right button
 * consumes one item. Otherwise one item is used at once.
 */
using System;
using I2.Loc;
using UI;

public class CityBuffUse : ItemBaseUse
{
    public CityBuffUse(int id, bool isShopItem = false) : base(id, isShopItem)
    {

    }

    public CityBuffUse(string id, bool isShopItem = false) : base(id, isShopItem)
    {

    }

    protected override void CustomUse(System.Action<bool, object> resultHandler)
    {
        OnUseItem(resultHandler);
    }

    private void OnUseItem(System.Action<bool, object> resultHandler)
    {
        BoostStaticInfo boostInfo = ConfigManager.inst.DB_Boosts.GetBoostByItemInternalId(Info.internalId);
        bool isBoostStart = Utils.CheckBoostIsStart(boostInfo.Type);
        string desc = ScriptLocalization.Get("boost_replace_warning", false);
        // Only the replacement case asks; the warning text is fetched beforehand but shown only in
        // this popup.
        if (isBoostStart)
        {
            //提示是否替换当前buff
            string confirmStr = ScriptLocalization.Get("shop_buy_yesbtlabel", false);
            string cancelStr = ScriptLocalization.Get("shop_buy_nobtlabel", false);
            string title = ScriptLocalization.Get("shop_buy_useTitle", false);
            var param = new DoubleButtonPopup.Parameter();
            param.setType = DoubleButtonPopup.SetType.ALL;
            param.title = title;
            param.leftButtonText = cancelStr;
            // Choosing cancel runs nothing, so resultHandler is not called on that path.
            param.leftButtonClickEvent = null;
            param.rightButtonText = confirmStr;
            param.rightButtonClickEvent = () =>
            {
                DirectlyUse(resultHandler);
            };
            param.description = desc;
            UIManager.inst.OpenPopup("DoubleButtonPopup", param);

        }
        else
        {
            DirectlyUse(resultHandler);
        }
    }
}
