/*
 * Sell popup for scroll chips, priced in wood at sellWood times the chosen amount.
 * UpdateScrollChipInfo must be called after opening, as ScrollChipContent does, because
 * OnProgressValueChanged reads info. Selling queues a wood reward equal to the shown total, sells
 * through ItemBag, and on success plays the collection and closes.
 */
using UnityEngine;
using DB;

public class SellScrollChipPopup : SellItemBasePopup
{
    public UITexture background;

    public UILabel woodLabel;

    ConfigEquipmentScrollChipInfo info;

    public override void OnProgressValueChanged(int count)
    {
        base.OnProgressValueChanged(count);
        // Example: sellWood 20 and count 3 shows "60".
        woodLabel.text = (info.sellWood * count).ToString();
    }

    public void UpdateScrollChipInfo(ConfigEquipmentScrollChipInfo info)
    {
        this.info = info;
        BuilderFactory.Instance.Build(background, info.QualityImagePath);
        woodLabel.text = (info.sellWood * progress.CurrentCount).ToString();
    }



    public override void OnHide(UI.UIControler.UIParameter orgParam)
    {
        // The background is released here; the base class releases the item image.
        BuilderFactory.Instance.Release(background);
        base.OnHide(orgParam);
    }

    public void OnSellClick()
    {
        ResRewardsInfo.Data reward = new ResRewardsInfo.Data();
        reward.rt = ResRewardsInfo.ResType.Wood;
        // Parsing the label makes the reward equal the total the player saw.
        reward.count = int.Parse(woodLabel.text);
        RewardsCollectionAnimator.Instance.Ress.Add(reward);

        // The chip config is looked up again from the item id, and its internalId is what gets
        // sold.
        ConfigEquipmentScrollChipInfo info = ConfigManager.inst.DB_EquipmentScrollChip.GetDataByItemID(itemInfo.internalId);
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
