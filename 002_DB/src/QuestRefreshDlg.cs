/*
 * Popup offering the shop item named in its parameter. OnOpen stores the item key; OnShow looks up
 * the shop entry and the item, then shows the name, owned count, image and price. With none owned
 * it shows the buy-and-use button, otherwise the plain use button. Either action closes the popup
 * from its callback.
 */
using UI;
using DB;
using I2.Loc;
using UnityEngine;
using Funplus;

public class QuestRefreshDlg : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public string titleText;
        public string itemNeed;
    }

    private string itemNeeded;

    public ItemStaticInfo itemInfo;
    public ShopStaticInfo shopInfo;

    public UILabel itemName, ownedCount, buyButtonCost;
    public UITexture itemImage;
    public UIButton getAndUseButton, useButton;


    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        Parameter _param = orgParam as Parameter;
        if (_param == null)
        {
            return;
        }

        this.itemNeeded = _param.itemNeed;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        int num = 0;
        // itemNeeded is set only in OnOpen, so OnShow relies on OnOpen having received a
        // Parameter.
        shopInfo = ConfigManager.inst.DB_Shop.GetShopData(this.itemNeeded);
        itemInfo = ConfigManager.inst.DB_Items.GetItem(shopInfo.Item_InternalId);
        num = ItemBag.Instance.GetItemCount(itemInfo.ID);
        itemName.text = ScriptLocalization.Get(itemInfo.Loc_Name_Id, false);
        this.ownedCount.text = "Owned: " + num;
        BuilderFactory.Instance.HandyBuild(itemImage, itemInfo.ImagePath);
        buyButtonCost.text = ItemBag.Instance.GetShopItemPrice(shopInfo.ID).ToString();

        if (num == 0)
        {
            getAndUseButton.gameObject.SetActive(true);
            useButton.gameObject.SetActive(false);
        }
        else
        {
            getAndUseButton.gameObject.SetActive(false);
            useButton.gameObject.SetActive(true);
        }
    }

    void Clear()
    {
        BuilderFactory.Instance.Release(itemImage);
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        Clear();
    }

    public void OnCloseClick()
    {
        UIManager.inst.ClosePopup(ID);
    }


    public void RenderInfo()
    {

    }

    /// <summary>
    /// Closes on every callback, whether or not ret reports success.
    /// </summary>
    private void ItemUsedCallback(bool ret, object data)
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnGetAndUseClick()
    {
        ItemBag.Instance.BuyAndUseShopItem(shopInfo.internalId, ItemUsedCallback);
    }

    public void OnUseClick()
    {
        // Uses exactly one of the owned items.
        ItemBag.Instance.UseItem(itemInfo.internalId, 1, null, ItemUsedCallback);
    }

    void OnPlayerStateChanged(Events.PlayerStatChangedArgs obj)
    {
        RenderInfo();
    }
}
