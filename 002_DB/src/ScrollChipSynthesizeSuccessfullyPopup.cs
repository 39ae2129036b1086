/*
 * Popup shown after chips were combined into a scroll. OnShow takes the produced scroll, the chip
 * config and an optional view callback from its Parameter, shows the scroll, and enables another
 * synthesis only if enough chips remain. Viewing closes the popup and passes the scroll id to the
 * callback. Synthesizing again closes this popup and, on success, opens a new one with the new
 * result, passing the same chip and callback along.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;
using System;

public class ScrollChipSynthesizeSuccessfullyPopup : UI.Popup
{
    public class Parameter : UI.Popup.PopupParameter
    {
        public ConfigEquipmentScrollInfo scrollInfo;
        public ConfigEquipmentScrollChipInfo scrollChipInfo;
        public Action<int> OnViewScroll;
    }

    public EquipmentScrollComponent scrollComponent;

    public UIButton synthesizeBtn;

    ConfigEquipmentScrollInfo info;
    ConfigEquipmentScrollChipInfo chipInfo;

    Action<int> OnViewScroll;

    /// <summary>
    /// Relies on info and chipInfo, which OnShow sets just before calling it.
    /// </summary>
    void Init()
    {
        scrollComponent.FeedData(new EquipmentScrollComponetData(info));

        int needCount = chipInfo.combineReqValue;
        int ownCount = ItemBag.Instance.GetItemCount(chipInfo.itemID);
        // Same rule as the chip list: enabled only while owned count is at least combineReqValue;
        // here the count is looked up by chipInfo.itemID.
        synthesizeBtn.isEnabled = needCount <= ownCount;
    }



    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        info = (orgParam as Parameter).scrollInfo;
        chipInfo = (orgParam as Parameter).scrollChipInfo;
        OnViewScroll = (orgParam as Parameter).OnViewScroll;
        Init();
    }

    public override void OnHide(UI.UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    public void OnCloseBtnClick()
    {
        UI.UIManager.inst.ClosePopup(ID);
    }

    public void OnViewBtnClick()
    {
        // The popup is closed before the callback runs; a missing callback just closes it.
        UI.UIManager.inst.ClosePopup(ID);
        if(OnViewScroll != null)
        {
            OnViewScroll(info.internalId);
        }
    }

    public void OnSynthesizeClick()
    {
        EquipmentManager.Instance.CombinScroll(chipInfo.internalId, 1, (arg1, arg2) =>
        {
            if (arg1)
            {
                // This popup closes only on success; on failure it stays open.
                UI.UIManager.inst.ClosePopup(ID);
                System.Collections.Hashtable result = arg2 as System.Collections.Hashtable;
                // This local info shadows the field and holds the newly produced scroll.
                ConfigEquipmentScrollInfo info = ConfigManager.inst.DB_EquipmentScroll.GetData(int.Parse(result["item_property_id"].ToString()));
                UI.UIManager.inst.OpenPopup("Equipment/SynthesizeSuccessfullyPopup", new ScrollChipSynthesizeSuccessfullyPopup.Parameter()
                {
                    scrollInfo = info,
                    scrollChipInfo = chipInfo,
                    OnViewScroll = OnViewScroll
                });
            }
        });
    }
}
