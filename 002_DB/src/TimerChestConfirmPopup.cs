/*
 * Popup that shows one chest reward item. OnShow looks up the item by ID and fills in its image,
 * name, description and count; the button plays the reward collection animation and sound, then
 * closes the popup.
 */
using UnityEngine;
using UI;

public class TimerChestConfirmPopup : Popup
{
    public UITexture TT_Item;
    public UILabel LB_Count;
    public UILabel LB_Name;
    public UILabel LB_Discription;

    ItemStaticInfo itemInfo;
    int itemCount;

    public class Parameter : Popup.PopupParameter
    {
        public int itemId;
        public int itemCount;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // Any other parameter type leaves itemInfo unset, which OnButtonClick treats as having no
        // item.
        Parameter param = orgParam as Parameter;
        if (param == null)
        {
            return;
        }

        itemInfo = ConfigManager.inst.DB_Items.GetItem(param.itemId);
        itemCount = param.itemCount;
        if (itemInfo != null)
        {
            BuilderFactory.Instance.HandyBuild(TT_Item, itemInfo.ImagePath, null, true);
            LB_Name.text = itemInfo.LocName;
            LB_Discription.text = itemInfo.LocDescription;
        }
        // The count label is filled even when the item lookup fails; for example, a count of 3
        // shows "X 3".
        LB_Count.text = string.Format("X {0}", itemCount);
    }

    public void OnButtonClick()
    {
        // Uses the item cached in OnShow. If OnShow returned early or the lookup failed, itemInfo
        // is null here and the popup just closes.
        if (this.itemInfo == null)
        {
            UIManager.inst.ClosePopup(ID, null);
            return;
        }
        // Looks the item up again by its internal ID and uses that result's image for the reward
        // animation.
        ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(this.itemInfo.internalId);
        var data = new ItemRewardInfo.Data();
        data.count = itemCount;
        data.icon = itemInfo.ImagePath;
        // The animator is cleared first, so only this item is collected.
        RewardsCollectionAnimator.Instance.Clear();
        RewardsCollectionAnimator.Instance.items.Add(data);
        RewardsCollectionAnimator.Instance.CollectItems(true);
        AudioManager.Instance.PlaySound("sfx_harvest_timed_chest");
        UIManager.inst.ClosePopup(ID, null);
    }
}
