/*
 * Drives the city rename panel. SetDetails loads the current name and the item count, and each
 * edit restarts a one-second delayed server check of the typed name. The reply decides whether the
 * use button or the get-and-use button is enabled. Only one check coroutine is kept in _CR, so
 * fast typing sends a request only for text that stays unchanged for a full second. A successful
 * use or purchase stores the new name locally and shows a toast.
 */
using UnityEngine;
using System.Collections;
using UI;

public class RenameCity : MonoBehaviour
{
    const string CHANGE_NAME_SHOPITEM_ID = "shopitem_city_rename";

    public UILabel mPropsOwnedValue;
    public UILabel mCharsRemainingValue;
    public UILabel mEnterNameLabel;
    public UIInput mCityNameInput;
    public UILabel mUseBtnValue;
    public UILabel mGetAndUseBtnValue;
    public UILabel mCityNameInputLabel;
    public UIButton mUseBtn;
    public UIButton mGetAndUseBtn;
    public UISprite mBusySprite;
    public UISprite mStatusSprite;
    public UILabel mErrorMsg;
    public UILabel mNormalMsg;

    /// <summary>
    /// Holds the pending CheckName run and is cleared when that run finishes or sends its request,
    /// so OnInputChanged knows whether there is one to stop.
    /// </summary>
    IEnumerator _CR;

    int _itemsAvailable;
    /// <summary>
    /// Set while SetDetails writes the current name into the input, so the change event raised by
    /// that assignment does not start a name check.
    /// </summary>
    bool _ignoreInput = false;

    public void SetDetails()
    {
        _ignoreInput = true;
        mCityNameInput.value = CityManager.inst.GetName();
        // After 0.1 seconds the guard drops, and edits made by the user are checked again.
        Utils.ExecuteInSecs(0.1f, () => { _ignoreInput = false;});;
        mEnterNameLabel.text = Utils.XLAT("ENTER_CITY_NAME_DESC");
        _itemsAvailable = ItemBag.Instance.GetItemCountByShopID(CHANGE_NAME_SHOPITEM_ID);
        int getAndUsePrice = ItemBag.Instance.GetShopItemPrice(CHANGE_NAME_SHOPITEM_ID);
        mPropsOwnedValue.text = "OWN: " + "[aaaaaa]" + _itemsAvailable.ToString(); 

        // Only one of the two buttons is visible. Owning at least one rename item shows Use;
        // otherwise the buy-and-use button, priced from the shop, is shown.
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
        mGetAndUseBtnValue.text = Utils.FormatThousands(getAndUsePrice.ToString());
        mCharsRemainingValue.text = "0/12";

        mStatusSprite.spriteName = "red_cross";
        mBusySprite.gameObject.SetActive(false);
        // Both buttons stay disabled until CheckCityCallback reports that the name is available.
        mUseBtn.isEnabled = false;
        mGetAndUseBtn.isEnabled = false;

        mCharsRemainingValue.gameObject.SetActive(false);
        mStatusSprite.gameObject.SetActive(false);
        mErrorMsg.gameObject.SetActive(false);
    }

    public void OnCloseBtn()
    {
        gameObject.SetActive(false);
    }

    public void OnInputChanged()
    {
        if (_ignoreInput)
            return;
        
        mCharsRemainingValue.gameObject.SetActive(true);
        mStatusSprite.gameObject.SetActive(true);
        mErrorMsg.gameObject.SetActive(false);

        mStatusSprite.spriteName = "red_cross";
        // Counts the characters of the input's label text, so "Rome" shows "4/12".
        mCharsRemainingValue.text = string.Format("{0}/12", mCityNameInputLabel.text.Length);
        mUseBtn.isEnabled = false;
        mGetAndUseBtn.isEnabled = false;

        mNormalMsg.gameObject.SetActive(true);
        mErrorMsg.gameObject.SetActive(false);

        // Stopping the earlier run before starting a new one makes this a debounce. A request that
        // was already sent is not cancelled, and its callback can still arrive.
        if (_CR != null)
            StopCoroutine(_CR);
        
        StartCoroutine(_CR = CheckName());
    }

    IEnumerator CheckName()
    {
        mStatusSprite.spriteName = "red_cross";
        // Typing the current name back needs no server check and leaves both buttons disabled.
        if (mCityNameInputLabel.text == CityManager.inst.GetName())
        {
            mCharsRemainingValue.gameObject.SetActive(false);
            mStatusSprite.gameObject.SetActive(false);
            mUseBtn.isEnabled = false;
            mGetAndUseBtn.isEnabled = false;
            _CR = null;
            yield break;
        }

        yield return new WaitForSeconds(1.0f);

        mStatusSprite.gameObject.SetActive(false);
        mBusySprite.gameObject.SetActive(true);

        MessageHub.inst.GetPortByAction("City:checkCityNameAvailable").SendRequest(Utils.Hash("name", mCityNameInputLabel.text), 
            CheckCityCallback, true);
        _CR = null;
    }

    void CheckCityCallback(bool ret, object data)
    {
        if (ret == true)
        {
            mStatusSprite.gameObject.SetActive(true);
            mBusySprite.gameObject.SetActive(false);
            mStatusSprite.spriteName = "green_tick";
            // Enables only the button that SetDetails made visible, chosen by the owned item
            // count.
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
            mNormalMsg.gameObject.SetActive(false);
            mErrorMsg.gameObject.SetActive(true);
            // On failure the data is read as a Hashtable whose "errmsg" value is passed on as a
            // localization key.
            Hashtable hashResult = data as Hashtable;
            mErrorMsg.text = I2.Loc.ScriptLocalization.Get(hashResult["errmsg"].ToString());
        }
    }

    public void OnUseBtnPressed()
    {
        bool buy = false;
        int idNumber = ConfigManager.inst.DB_Items.GetItem("item_city_rename").internalId;
        Hashtable hashtable = Utils.Hash("buy", buy, "name", mCityNameInput.value);
        ItemBag.Instance.UseItem(idNumber, 1, hashtable, (bool ret, object arg2) => 
        { 
            if (!ret)
                return;
            CityManager.inst.SetCityName(mCityNameInput.value);
            gameObject.SetActive(false);
            UIManager.inst.toast.Show(Utils.XLAT("CITY_RENAMED_TOAST_MSG"), null, 4f, false);
        });
    }

    public void OnGetAndUseBtnPressed()
    {
        bool buy = true;
        int idNumber = ConfigManager.inst.DB_Items.GetItem("item_city_rename").internalId;
        Hashtable hashtable = Utils.Hash("buy", buy, "name", mCityNameInput.value);

        // Buys one shop item and uses it in a single call. On success the panel goes back to the
        // previous dialog instead of only hiding itself.
        ItemBag.Instance.BuyAndUseShopItem(CHANGE_NAME_SHOPITEM_ID, hashtable, (arg1, arg2) =>
        {
            if (!(bool)arg1)
                return;
            CityManager.inst.SetCityName(mCityNameInput.value);
            UIManager.inst.BackToPreDlg();
            UIManager.inst.toast.Show(Utils.XLAT("CITY_RENAMED_TOAST_MSG"), null, 4f, false);
        }, 1);
    }
}
