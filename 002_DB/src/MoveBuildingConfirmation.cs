/*
 * Panel for moving a building that shows either a use button or a get-and-use button, depending on
 * how many the player owns, and passes each press on to a callback from the caller.
 */
using UnityEngine;

public class MoveBuildingConfirmation : MonoBehaviour
{
    public UILabel mBuildingName;
    public UILabel mDescription;
    public UILabel mOwnValue;
    public UILabel mGetAndUsePrice;
    public GameObject mGetAndUseBtn;
    public GameObject mUseBtn;


    System.Action _onUsePressed;
    System.Action _onGetUsePressed;
    System.Action _onClosePressed;


    public void SetDetails(string buildingName, string description, int ownValue, int getAndUsePrice, System.Action onUsePressed, 
                           System.Action onGetUsePressed, System.Action onClosePressed)
    {
        mBuildingName.text = buildingName;

        mOwnValue.text = Utils.XLAT("Own") + ": " + ownValue.ToString();
        mGetAndUsePrice.text = getAndUsePrice.ToString();

        // Zero owned shows only get-and-use, a positive count shows only use, and a negative count
        // shows neither.
        mGetAndUseBtn.SetActive(ownValue == 0);
        mUseBtn.SetActive(ownValue > 0);

        _onUsePressed = onUsePressed;
        _onGetUsePressed = onGetUsePressed;
        _onClosePressed = onClosePressed;
    }

    public void OnUseBtnPressed()
    {
        // Destroy is deferred to the end of the frame, so the callback after it still runs on a
        // live object.
        Destroy(gameObject);
        _onUsePressed();
    }

    public void OnGetAndUsePressed()
    {
        Destroy(gameObject);
        _onGetUsePressed();
    }

    public void OnCloseBtnPressed()
    {
        Destroy(gameObject);
        _onClosePressed();
    }

}
