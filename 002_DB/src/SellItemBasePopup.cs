/*
 * Base popup for selling an item. OnShow reads the item from its Parameter, then Init shows the
 * owned count, sets up the progress control with 1 and that count, and loads the item image and
 * name. Init also subscribes OnProgressValueChanged and calls the virtual UpdateUI, so subclasses
 * can react to the chosen amount. OnHide releases the image.
 */
using UnityEngine;
using I2.Loc;

public class SellItemBasePopup : UI.Popup
{
    public class Parameter : UI.Popup.PopupParameter
    {
        public ItemStaticInfo itemInfo;
    }

    public StandardProgressBar progress;

    public UILabel ownLabel;

    public UITexture image;

    public UILabel itemNameLabel;

    public UIButton sellBtn;

    public ItemStaticInfo itemInfo;
    void Init()
    {
        int count = ItemBag.Instance.GetItemCount(itemInfo.internalId);

        // Shows the owned count after a slash, so "/12" for 12 owned.
        ownLabel.text = "/" + count;
        progress.Init(1, count);

        BuilderFactory.Instance.Build(image, itemInfo.ImagePath);

        itemNameLabel.text = itemInfo.LocName;

        progress.onValueChanged += OnProgressValueChanged;

        UpdateUI();

        // Selling is allowed only while the chosen amount is above 0; OnProgressValueChanged
        // reapplies this rule.
        sellBtn.isEnabled = progress.CurrentCount > 0;
    }

    public virtual void UpdateUI()
    {
    }

    public virtual void OnProgressValueChanged(int count)
    {
        sellBtn.isEnabled = progress.CurrentCount > 0;
    }

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        itemInfo = (orgParam as Parameter).itemInfo;

        Init();
    }

    public override void OnHide(UI.UIControler.UIParameter orgParam)
    {
        BuilderFactory.Instance.Release(image);
        base.OnHide(orgParam);
    }

    public void OnCloseBtnClick()
    {
        UI.UIManager.inst.ClosePopup(ID);
    }
}
