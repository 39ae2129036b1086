/*
 * Lets the player give the dragon a name. On show, the input is filled with a localized
 * placeholder, the counter is set and the dragon model is spawned. Each edit recounts the name's
 * UTF-8 byte length and enables OK only for 3 to 15 bytes. OK just closes the popup, and OnClose
 * submits whatever the input holds, disposes the model and starts the "Tutorial_dragon_skill"
 * tutorial unless it is skipped or already finished.
 */
using System.Text;
using UI;

public class DragonNamePopup : Popup
{
    public UILabel mCharsRemainingValue;
    public UIInput mCityNameInput;
    public UILabel mCityNameInputLabel;
    public UIButton mOkBtn;
    public UISprite mStatusSprite;
    public UnityEngine.Transform dragonroot;
    
    private DragonView _dragonView;

    public void SetDetails()
    {
        mCityNameInput.value = Utils.XLAT("dragon_init_name_placeholder");
        // This first count uses the label's character count, while OnInputChanged counts UTF-8
        // bytes. For non-ASCII text the two differ; "é" is one character but two bytes.
        mCharsRemainingValue.text = string.Format("{0}/15", mCityNameInputLabel.text.Length.ToString());
        mStatusSprite.spriteName = "green_tick";
        // The placeholder is treated as acceptable, so OK is enabled without calling CheckName.
        mOkBtn.isEnabled = true;

        CreateDragon();
    }

    public void OnCloseBtn()
    {
        UIManager.inst.CloseTopPopup();
    }

    public void OnInputChanged()
    {
        string fullStringName = mCityNameInputLabel.text;
        int len = 0;
        if (fullStringName.Length != 0)
        {
            // Counts bytes rather than characters. "Dra" is 3 bytes, while each CJK character is 3
            // bytes, so five of them reach 15/15.
            byte[] tempArray = Encoding.UTF8.GetBytes(fullStringName);
            len = tempArray.Length;
        }
        mCharsRemainingValue.text = string.Format("{0}/15", len.ToString());

        if (CheckName())
        {
            mStatusSprite.spriteName = "green_tick";
            mOkBtn.isEnabled = true;
        }
        else
        {
            mStatusSprite.spriteName = "red_cross";
            mOkBtn.isEnabled = false;
        }
    }

    private bool CheckName()
    {
        string fullStringName = mCityNameInputLabel.text;
        if (fullStringName.Length == 0)
        {
            return false;
        }

        byte[] tempArray = Encoding.UTF8.GetBytes(fullStringName);
        // Inclusive range: "ab" (2 bytes) fails, and a 15-byte name passes.
        bool retVal = tempArray.Length >= 3 && tempArray.Length <= 15;
        return retVal;
    }

    public void OnOKBtnPressed()
    {
        // The rename request is sent from OnClose, so closing by this button or by OnCloseBtn both
        // submit the current input.
        OnCloseBtn();

    }

    #region Rotate Dragon

    private void CreateDragon()
    {
        ReleaseDragon();

        var vda = DragonUtils.GetDragonViewData(PlayerData.inst.dragonData);
        _dragonView = new DragonView();
        _dragonView.Mount(this.dragonroot, UnityEngine.Vector3.zero, UnityEngine.Quaternion.Euler(UnityEngine.Vector3.one), UnityEngine.Vector3.one);
        _dragonView.SetRendererLayer(this.dragonroot.gameObject.layer);
        _dragonView.Load(vda);
        _dragonView.OnStateChange += OnDragonViewStateChange;
    }

    private void OnDragonViewStateChange(SpriteView.State arg1, SpriteView.State arg2)
    {
        if (arg1 == SpriteView.State.Initialized && arg2 == SpriteView.State.Loaded)
        {
       
        }
    }

    private void ReleaseDragon()
    {
        if (_dragonView != null)
        {
            _dragonView.Dispose();
        }
    }

    #endregion

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        SetDetails();
    }
    public override void OnClose(UIControler.UIParameter orgParam)
    {
        // To be safe, always ask the server to rename the dragon
        PlayerData.inst.dragonController.RenameDragon(mCityNameInput.value, null);

        base.OnClose(orgParam);

        ReleaseDragon();

        // GetRecordPoint returns the tutorial's saved record. Unless that record is "finished",
        // the tutorial is initialized and resumed from it.
        if (!NewTutorial.skipTutorial)
        {
            var tutorial = NewTutorial.Instance.GetRecordPoint("Tutorial_dragon_skill");
            if ("finished" != tutorial)
            {
                NewTutorial.Instance.InitTutorial("Tutorial_dragon_skill");
                NewTutorial.Instance.LoadTutorialData(tutorial);
            }
        }
    }
}
