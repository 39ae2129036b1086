/*
 * Renames the dragon by using, or buying and using, the rename shop item. SetDetails loads the
 * icon, fills the input with the current name from DB_Dragon and reads the owned count and price.
 * It then shows the Use button if an item is owned, otherwise Get-and-Use with the price, and
 * starts with both disabled. Each edit enables both buttons only when the name is 3 to 15 UTF-8
 * bytes and differs from the current name. Both buttons send the name in a payload with a buy flag
 * and close the popup when the request's callback runs.
 */
using System.Text;
using UI;
using I2.Loc;
using Hashtable = System.Collections.Hashtable;

/// <summary>
/// Dragon rename popup.
/// </summary>
public class DragonRenamePopup : Popup
{
    public UILabel mPropsOwnedValue;
    public UILabel mCharsRemainingValue;
    public UIInput mCityNameInput;
    public UILabel mUseBtnValue;
    public UILabel mGetAndUseBtnValue;
    public UILabel mCityNameInputLabel;
    public UIButton mUseBtn;
    public UIButton mGetAndUseBtn;
    public UISprite mStatusSprite;
    public UITexture icon;
    /// <summary>
    /// Owned rename items, read in SetDetails; it decides which of the two buttons is visible.
    /// </summary>
    int _itemsAvailable;
    private const string CHANGE_NAME_SHOPITEM_ID = "shopitem_dragon_rename";
    private const string ICON_PATH = "Texture/ItemIcons/item_dragon_rename";
    public void SetDetails()
    {
        BuilderFactory.Instance.HandyBuild(icon, ICON_PATH, null);
        // This should be equal to dragon name when the control is loaded
        mCityNameInput.value = DB.DBManager.inst.DB_Dragon.Datas[PlayerData.inst.uid].Name;

        _itemsAvailable = ItemBag.Instance.GetItemCountByShopID(CHANGE_NAME_SHOPITEM_ID);
        int cost = ItemBag.Instance.GetShopItemPrice(CHANGE_NAME_SHOPITEM_ID);

        // "[aaaaaa]" is an NGUI color tag applied to the count that follows it.
        mPropsOwnedValue.text = ScriptLocalization.Get("id_own_colon") + "[aaaaaa]" + _itemsAvailable.ToString();
        if (_itemsAvailable > 0)
        {
            mUseBtn.gameObject.SetActive(true);
            mGetAndUseBtn.gameObject.SetActive(false);
        }
        else
        {
            mUseBtn.gameObject.SetActive(false);
            mGetAndUseBtn.gameObject.SetActive(true);
        }
        mGetAndUseBtnValue.text = Utils.FormatThousands(cost.ToString());

        // Counts characters here, while OnInputChanged counts UTF-8 bytes.
        mCharsRemainingValue.text = string.Format("{0}/15", mCityNameInputLabel.text.Length.ToString());
        // The input starts equal to the current name, which OnInputChanged would also reject, so
        // the popup opens in the invalid state.
        mStatusSprite.spriteName = "red_cross";
        mUseBtn.isEnabled = false;
        mGetAndUseBtn.isEnabled = false;
    }

    /// <summary>
    /// Raises the close btn event.
    /// </summary>
    public void OnCloseBtn()
    {
        UIManager.inst.ClosePopup(ID);
    }

    /// <summary>
    /// Raises the input changed event.
    /// </summary>
    public void OnInputChanged()
    {
        // Both rules must hold: 3 to 15 bytes, and different from the name stored for this player.
        // Re-entering the current name keeps the buttons disabled.
        if (CheckName() && mCityNameInput.value != DB.DBManager.inst.DB_Dragon.Datas[PlayerData.inst.uid].Name)
        {
            mStatusSprite.spriteName = "green_tick";
            mUseBtn.isEnabled = true;
            mGetAndUseBtn.isEnabled = true;
        }
        else
        {
            mStatusSprite.spriteName = "red_cross";
            mUseBtn.isEnabled = false;
            mGetAndUseBtn.isEnabled = false;
        }

        // The counter is updated after the validity check and shows the UTF-8 byte count out of
        // 15, not the character count.
        string fullStringName = mCityNameInputLabel.text;
        int len = 0;
        if (fullStringName.Length != 0)
        {
            byte[] tempArray = Encoding.UTF8.GetBytes(fullStringName);
            len = tempArray.Length;
        }
        mCharsRemainingValue.text = string.Format("{0}/15", len.ToString());
    }

    /// <summary>
    /// Name should be at least 3 and no more than 15 bytes long in UTF-8
    /// </summary>
    /// <returns><c>true</c>, if name was checked, <c>false</c> otherwise.</returns>
    private bool CheckName()
    {
        string fullStringName = mCityNameInputLabel.text;
        if (fullStringName.Length == 0)
        {
            return false;
        }

        byte[] tempArray = Encoding.UTF8.GetBytes(fullStringName);
        bool retVal = tempArray.Length >= 3 && tempArray.Length <= 15;
        return retVal;
    }

    /// <summary>
    /// Raises the Use button pressed event.
    /// Uses an owned rename item and closes the popup when the request returns.
    /// </summary>
    public void OnUseBtnPressed()
    {
        bool buy = false;

        Hashtable payload = Utils.Hash(
                                "buy", buy,
                                "name", mCityNameInput.value);

        // Asks to use one item with buy = false. The callback closes the popup without looking at
        // its success flag.
        ItemBag.Instance.UseItemByShopItemID(CHANGE_NAME_SHOPITEM_ID, 
                                             payload, 
                                             delegate(bool arg1, object arg2) {
            OnCloseBtn();
        }, 1);

    }

    public void OnGetAndUseBtnPressed()
    {
        int cost = ItemBag.Instance.GetShopItemPrice(CHANGE_NAME_SHOPITEM_ID);
        // Compares the price with the player's currency. For example, a cost of 500 against 300
        // gold shows the not-enough-gold tip and closes without sending a request.
        if (cost > PlayerData.inst.hostPlayer.Currency)
        {
            Utils.ShowNotEnoughGoldTip();
            OnCloseBtn();
            return;
        }
        bool buy = true;
        Hashtable payload = Utils.Hash("buy", buy, "name", mCityNameInput.value);
        // Buys and uses one item in a single request, with buy = true in the payload.
        ItemBag.Instance.BuyAndUseShopItem(CHANGE_NAME_SHOPITEM_ID, payload, delegate(bool arg1, object arg2) {
            OnCloseBtn();
        }, 1);
    }
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        SetDetails();
    }
}
