/*
 * Rename popup for the player's name, paid for with a rename shop item. Opening resets the form
 * and shows either a Use button when items are owned or a Get and Use button that buys one; both
 * stay disabled until a typed name passes a server check. Each input change restarts a one-second
 * delayed check, and its callback shows a tick or the server's localized error and enables the
 * matching button. Either button sends the name with a buy flag, then shows a toast and closes the
 * popup, which invokes the close callback passed in on open.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System;
using System.Globalization;
using UI;

public class PlayerProfileRenamePopup : Popup
{
    const string COST_SHOPITEM_NAME = "shopitem_player_rename";
    const int MAX_LETTER_NUM = 10;
    public UILabel mPropsOwnedValue;
    public UILabel mCharsRemainingValue;
    public UILabel mEnterNameLabel;
    public UIInput mPlayerNameInput;
    public UILabel mUseBtnValue;
    public UILabel mGetAndUseBtnValue;
    public UILabel mPlayerNameInputLabel;
    public UIButton mUseBtn;
    public UIButton mGetAndUseBtn;
    public UISprite mBusySprite;
    public UISprite mStatusSprite;
    public UILabel mErrorMsg;
    public UILabel leastLabel;
    public UILabel tipLabel;
    public UILabel title;

    /// <summary>
    /// Running delayed name check, kept so a newer edit can stop it before its request is sent.
    /// </summary>
    System.Collections.IEnumerator _CR;
    private int _itemsAvailable;

    /// <summary>
    /// True right after the form is reset, so OnInputChanged ignores edits, including the clearing
    /// of the field, for about 0.1 seconds.
    /// </summary>
    bool _ignoreInput = false;
    #region paramater
    public class Parameter : Popup.PopupParameter
    {
        public System.Action closeCallBack=null;
    }
    #endregion
    // Callbacks to be triggered
    private System.Action closeCallBack = null;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        var parameter = orgParam as Parameter;
        if (parameter != null)
        {
			closeCallBack = parameter.closeCallBack;
        }

        SetDetails();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);

        // The callback runs once per close and is then cleared, and both buttons are re-enabled
        // for the next open.
        if (closeCallBack != null)
        {
            closeCallBack();
        }
        mUseBtn.isEnabled = true;
        mGetAndUseBtn.isEnabled = true;
        closeCallBack = null;
    }

    public void OnCloseBtnClick()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void SetDetails()
    {
        _ignoreInput = true;

        mPlayerNameInput.value = string.Empty;
        Utils.ExecuteInSecs(0.1f, () =>
        {
            _ignoreInput = false;
        });
        leastLabel.text = Utils.XLAT("rename_leastchar");
        tipLabel.text = Utils.XLAT("rename_tips");
        this.title.text = Utils.XLAT("rename_name");
        _itemsAvailable = ItemBag.Instance.GetItemCountByShopID(COST_SHOPITEM_NAME);
        var purchasePrice = ItemBag.Instance.GetShopItemPrice(COST_SHOPITEM_NAME);


        ShopStaticInfo shopInfo = ConfigManager.inst.DB_Shop.GetShopData(COST_SHOPITEM_NAME);
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(shopInfo.Item_InternalId);

        mPropsOwnedValue.text = _itemsAvailable.ToString();

        // Only one purchase button is shown: Use when at least one rename item is owned, Get and
        // Use otherwise. Both are left disabled below until a name is accepted.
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
        mUseBtnValue.text = "1";

        Utils.SetPriceToLabel(mGetAndUseBtnValue, purchasePrice);
        mCharsRemainingValue.text = "0/" + MAX_LETTER_NUM;
        mStatusSprite.spriteName = "red_cross";
        mBusySprite.gameObject.SetActive(false);
        mUseBtn.isEnabled = false;
        mGetAndUseBtn.isEnabled = false;
        mCharsRemainingValue.gameObject.SetActive(false);
        mStatusSprite.gameObject.SetActive(false);
        mErrorMsg.gameObject.SetActive(false);

		mPlayerNameInput.onValidate = InputValidator;
    }

    char InputValidator(string text,int charIndex,char addedChar)
    {
        if (isValidateCharacter(addedChar))
        {
            return addedChar;
        }
        // Returning '\0' makes the input drop the character, so surrogate halves, and with them
        // characters outside the Basic Multilingual Plane such as most emoji, cannot be entered.
        return '\0';
    }

    bool isValidateCharacter(char codePoint)
    {
        switch (char.GetUnicodeCategory(codePoint))
        {
            case UnicodeCategory.Surrogate:
                return false;
        }
        return true;
    }

    public void OnCloseBtn()
    {
        this.gameObject.SetActive(false);
    }

    public void OnInputChanged()
    {
        if (_ignoreInput)
            return;

        mCharsRemainingValue.gameObject.SetActive(true);
        mStatusSprite.gameObject.SetActive(true);
        mErrorMsg.gameObject.SetActive(false);

        // The counter shows the UTF-8 byte length, not the character count: a name of three
        // two-byte letters shows 6/10.
        var bytes = Encoding.UTF8.GetBytes(mPlayerNameInput.value);
        mStatusSprite.spriteName = "red_cross";

        mCharsRemainingValue.text = string.Format("{0}/" + MAX_LETTER_NUM, bytes.Length);
        mCharsRemainingValue.gameObject.SetActive(false);

        mUseBtn.isEnabled = false;
        mGetAndUseBtn.isEnabled = false;

        // Stopping the previous check means that only the last of several quick edits reaches the
        // server.
        if (_CR!=null)
            StopCoroutine(_CR);
        
        StartCoroutine(_CR = CheckName());
    }
    System.Collections.IEnumerator CheckName()
    {
        mStatusSprite.spriteName = "red_cross";
        // A name equal to the current city name is rejected locally, without a server request, and
        // leaves both buttons disabled.
        if (mPlayerNameInputLabel.text == CityManager.inst.GetName())
        {
            mCharsRemainingValue.gameObject.SetActive(false);
            mStatusSprite.gameObject.SetActive(false);
            mUseBtn.isEnabled = false;
            mGetAndUseBtn.isEnabled = false;

            _CR = null;
            yield break;
        }
        // Waits a second so that a run of quick edits sends a single request.
        yield return new WaitForSeconds(1.0f);

        mStatusSprite.gameObject.SetActive(false);
        mBusySprite.gameObject.SetActive(true);

        Hashtable postData = new Hashtable();
        postData.Add("name", mPlayerNameInput.value);
        MessageHub.inst.GetPortByAction("City:checkCityNameAvailable").SendRequest(postData, CheckCityCallback, true);
        _CR = null;     
    }

    void CheckCityCallback(bool ret, object data)
    {
        if (ret)
        {
            mStatusSprite.gameObject.SetActive(true);
            mBusySprite.gameObject.SetActive(false);
            mStatusSprite.spriteName = "green_tick";
            // Enables the button matching the item count read in SetDetails.
            if (_itemsAvailable > 0)
            {
                mUseBtn.isEnabled = true;
            }
            else
            {
                mGetAndUseBtn.isEnabled = true;
            }
        }
        else
        {
            mStatusSprite.gameObject.SetActive(true);
            mBusySprite.gameObject.SetActive(false);
            mStatusSprite.spriteName = "red_cross";

            mErrorMsg.gameObject.SetActive(true);
            var dataArray = data as Hashtable;
            // On failure the response is read as a Hashtable whose errmsg value is a localization
            // key.
            mErrorMsg.text = I2.Loc.ScriptLocalization.Get(dataArray["errmsg"].ToString(), false);
        }
    }

    public void OnUseBtnPressed()
    {
        bool buy = false;
        var itemID = ConfigManager.inst.DB_Shop.GetShopData(COST_SHOPITEM_NAME).Item_InternalId;
        mUseBtn.isEnabled = false;
        // A buy value of false asks the server to consume an owned item. The callback shows the
        // rename toast and closes the popup.
        Hashtable postData = Utils.Hash("buy", buy, "name", mPlayerNameInput.value);
        ItemBag.Instance.UseItem(itemID, 1, postData, (bool ret, object orgData) =>
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_player_profile_name_change"));
            OnCloseBtnClick();
        });
    }

    public void OnGetAndUseBtnPressed()
    {
        bool buy = true;     
        mGetAndUseBtn.isEnabled = false;
        Hashtable postData = Utils.Hash("buy", buy, "name", mPlayerNameInput.value);
        int purchasePrice = ItemBag.Instance.GetShopItemPrice(COST_SHOPITEM_NAME);
        // The gold check is done locally before buying. If the price exceeds the player's
        // currency, a not-enough-gold tip is shown and the popup closes without a request.
        if (purchasePrice > PlayerData.inst.hostPlayer.Currency)
        {
            Utils.ShowNotEnoughGoldTip();
            OnCloseBtnClick();
            return;
        }
        ItemBag.Instance.BuyAndUseShopItem(COST_SHOPITEM_NAME, postData, (bool ret, object orgData) =>
        {
            OnCloseBtnClick();

            UIManager.inst.toast.Show(Utils.XLAT("toast_player_profile_name_change"));
        },1);
    }

}
