/*
 * Sell popup for equipment scrolls. UpdateScrollInfo, called after opening, stores the scroll
 * config, loads its quality background and its own image, and shows the price as sellWood times
 * the chosen amount. Selling queues a wood reward equal to the shown total, sells the chosen count
 * through ItemBag, and closes only on success.
 */
using UnityEngine;

public class SellScrollPopup : SellItemBasePopup
{
    public UITexture background;

    public UILabel woodLabel;

    ConfigEquipmentScrollInfo info;

    public override void OnProgressValueChanged(int count)
    {
        base.OnProgressValueChanged(count);
        // Example: sellWood 15 and count 4 shows "60".
        woodLabel.text = (info.sellWood * count).ToString();
    }

    public void UpdateScrollInfo(ConfigEquipmentScrollInfo info)
    {
        this.info = info;
        BuilderFactory.Instance.Build(background, info.QualityImagePath);
        // Replaces the image the base popup built from the item info with the scroll's image.
        BuilderFactory.Instance.Build(image, info.ImagePath);
        woodLabel.text = (info.sellWood * progress.CurrentCount).ToString();
    }

    public override void OnHide(UI.UIControler.UIParameter orgParam)
    {
        BuilderFactory.Instance.Release(background);
        base.OnHide(orgParam);
    }

    public void OnSellClick()
    {
        ResRewardsInfo.Data reward = new ResRewardsInfo.Data();
        reward.rt = ResRewardsInfo.ResType.Wood;
        // Parsing the label makes the reward equal the total on screen.
        reward.count = int.Parse(woodLabel.text);
        RewardsCollectionAnimator.Instance.Ress.Add(reward);

        // The scroll config is looked up again from the item id, and its internalId is what gets
        // sold.
        ConfigEquipmentScrollInfo info = ConfigManager.inst.DB_EquipmentScroll.GetDataByItemID(itemInfo.internalId);
        ItemBag.Instance.SellItem(info.internalId, progress.CurrentCount, (bool arg1, object arg2) =>
        {
            if (arg1)
            {
                RewardsCollectionAnimator.Instance.CollectResource(false);
                UI.UIManager.inst.ClosePopup(ID);
            }
        });
    }
}
