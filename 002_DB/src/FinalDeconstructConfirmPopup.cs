/*
 * Confirmation popup for tearing down a building. OnShow unpacks a Parameter for SetDetails, which
 * shows the name, half the build time, the level, the summed power loss and a level-1 model, and
 * then wires the buttons. Yes passes the instant flag to the stored callback before closing all
 * popups, and no only closes them.
 */
using UnityEngine;
using UI;

public class FinalDeconstructConfirmPopup : Popup
{
    private const string BUILDING_PREFAB_PATH = "Prefab/UI/BuildingPrefab/";

    public UILabel mTitleLabel;
    public UILabel buildTitle;
    public UILabel mTimeValue;
    public UITexture mIcon;
    public UILabel mLevelValue;
    public UILabel mLosePowerMsg;
    public GameObject mDestructTimeLabel;
    public GameObject mDestructTimeValue;
    public GameObject mDestructTimeIcon;

    System.Action<bool> _onYesBtn;

    public UIButton yesBtn;
    public UIButton noBtn;
    public UIButton closeBtn;

    bool inst;

    public class Parameter : Popup.PopupParameter
    {
        public BuildingInfo pinfo;
        public bool bInstant;
        public System.Action<bool> instanceConfirm;
    }

    public override void  OnShow(UIControler.UIParameter orgParam)
    { 
        // Expects the Parameter subclass; for any other type the cast gives null.
        Parameter param = orgParam as Parameter;
        base.OnShow(orgParam);
        SetDetails(param.pinfo, param.bInstant, param.instanceConfirm);
    }

    public void SetDetails(BuildingInfo info, bool bInstant, System.Action<bool> onYesBtn)
    {
        inst = bInstant;
        buildTitle.text = Utils.XLAT(info.Type + "_name");
        // The shown duration is half the configured build time, so a Build_Time of 600 seconds
        // displays as 300 seconds.
        mTimeValue.text = Utils.ConvertSecsToString((double)info.Build_Time / 2.0);
        // The bracketed hex is an NGUI color tag that greys the "/30", so level 5 renders as "LV.
        // 5" followed by a grey "/30".
        mLevelValue.text = string.Format("LV. {0}[aaaaaa]/30", info.Building_Lvl);

        string desc = Utils.XLAT("deconstruct_power_msg");
        desc = desc.Replace("{power}", GetLosePower(info).ToString());
        mLosePowerMsg.text = desc;

        int pickedIconLevel = CityManager.inst.GetIconLevelFromBuildingLevel(info.Building_Lvl);
        string prefabPath = BUILDING_PREFAB_PATH + string.Format("ui_{0}" + "{1}" + "{2}", info.Type, "_l", 1);
        GameObject tmpModel = AssetManager.Instance.HandyLoad(prefabPath, null) as GameObject;
        if (tmpModel != null)
        {
            // Unity's Destroy takes effect at the end of the frame, so childCount stays fixed and
            // indexing by i still reaches every old child.
            for (int i = 0; i < mIcon.transform.childCount; i++)
            {
                Destroy(mIcon.transform.GetChild(i).gameObject);
            }

            GameObject tmp = NGUITools.AddChild(mIcon.gameObject, tmpModel);
            UI2DSprite spr = tmp.GetComponent<UI2DSprite>();
            spr.depth = mIcon.depth + 1;
        }
        
        mDestructTimeIcon.SetActive(!bInstant);
        mDestructTimeValue.SetActive(!bInstant);
        mDestructTimeLabel.SetActive(!bInstant);

        _onYesBtn = onYesBtn;

        yesBtn.onClick.Add(new EventDelegate(OnYesBtnPressed));
        noBtn.onClick.Add(new EventDelegate(OnNoBtnPressed));
        closeBtn.onClick.Add(new EventDelegate(OnNoBtnPressed));
    }

    /// <summary>
    /// Adds up the Power of every level from 1 to the current one. At level 3 with per-level powers
    /// of 10, 20 and 30 the result is 60, and level 0 gives 0.
    /// </summary>
    int GetLosePower(BuildingInfo info)
    {
        int curLvl = info.Building_Lvl;
        int power = 0;
        for (int i = 1; i <= curLvl; ++i)
        {
            BuildingInfo tmp = ConfigManager.inst.DB_Building.GetData(info.Type, i);
            power += tmp.Power;
        }

        return power;
    }

    void OnNoBtnPressed()
    {
        UIManager.inst.CloseAllPopup();
    }

    void OnYesBtnPressed()
    {
        if (_onYesBtn != null)
        {
            _onYesBtn(inst);
        }

        AudioManager.Instance.PlaySound("sfx_rural_deconstruct");
        UIManager.inst.CloseAllPopup();

    }

}
