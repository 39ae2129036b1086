/*
 * Shows the stronghold: its building level lists, the city's name, kingdom and coordinates, the
 * march capacity benefit and the highest stronghold level. OnOpen keeps the BuildingItem, and
 * OnShow looks up its BuildingInfo and calls Show, which rebuilds every row and subscribes to city
 * renames. Update toggles the cancel-upgrade button from the selected building's job. The rename
 * handler is removed on back or after a cancelled build.
 */
using UnityEngine;
using DB;
using UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class BuildingInfoStronghold : UI.Dialog
{
    public UIWidget mBuildingIcon = null;
    public float zoomFocusDis = 0f;
    public GameObject mBuildingItemHeaderPrefab;
    public GameObject mBuildingItemPrefab;
    public GameObject mCityPanel;
    public GameObject mCancelUpgrade = null;
    [Serializable]
    public class DetailsCityPanel
    {
        public UILabel mCityName;
        public UILabel mKingdom;
        public UILabel mLocation;
    }

    public DetailsCityPanel mDetailsCityPanel = new DetailsCityPanel();
    public UIGrid mButtomGroup;

    public UILabel mStrongholdLevel;
    public UILabel benefitNameLabel;
    public UILabel benefitValueLabel;

    protected BuildingInfo buildingInfo;
    protected CityManager.BuildingItem buildingItem;

    private List<GameObject> items = new List<GameObject>();

    public void Update()
    {
        // Reads BuildingController's static selection, not buildingItem; with no selection the
        // button stays as it was.
        if (BuildingController.mSelectedBuildingItem == null)
        {
            return;
        }
        var jobID = BuildingController.mSelectedBuildingItem.mBuildingJobID;

        // The button shows only while the job id is above zero and the job is still unfinished,
        // and the grid is then laid out again.
        if (jobID > 0 && JobManager.Instance.GetUnfinishedJob(jobID))
        {
            mCancelUpgrade.SetActive(true);
        }
        else
        {
            mCancelUpgrade.SetActive(false);
        }
        mButtomGroup.repositionNow = true;
    }

    public void Show()
    {
        CitadelSystem.inst.FocusConstructionBuilding(BuildingController.mSelectedBuildingController.gameObject, mBuildingIcon, zoomFocusDis);

        // Rows from an earlier Show are destroyed first, so a second call does not duplicate them.
        foreach (GameObject oldItem in items)
        {
            GameObject.Destroy(oldItem);
        }
        items.Clear();

        ArrayList citylevel = new ArrayList();
        ArrayList provencelevel = new ArrayList();

        CityManager.inst.GetBuildingLevelData(citylevel, provencelevel);

        // The header template itself is relabelled with the urban title and is not duplicated; the
        // rural header below is a copy of it.
        mBuildingItemHeaderPrefab.GetComponent<LabelBinder>().SetLabels(new object[] { Utils.XLAT("stronghold_buildinfo_uppercase_bonuses_urban_building") });


        // Rows stack downward from the template's y, each one lowering ypos by the template's
        // height: from y 0 with height 40 the rows sit at 0, -40, -80, and the rural header starts
        // where the urban rows stop.
        float ypos = mBuildingItemPrefab.transform.localPosition.y;
        float offset = mBuildingItemPrefab.GetComponent<UIWidget>().height;

        foreach (var var in provencelevel)
        {
            // Each entry must be a StrongholdInfoDlg.BuildingLevelInfo; otherwise the as cast
            // gives null and reading mName throws.
            var data = var as StrongholdInfoDlg.BuildingLevelInfo;
            GameObject go = Utils.DuplicateGOB(mBuildingItemPrefab);
            Utils.SetLPY(go, ypos);
            ypos -= offset;

            go.SetActive(true);
            StrongholdBuildingInfoItem info = go.GetComponent<StrongholdBuildingInfoItem>();
            info.SetDetails(Utils.XLAT(data.mName), data.mLevel);

            items.Add(go);
        }

        GameObject header = Utils.DuplicateGOB(mBuildingItemHeaderPrefab);
        header.GetComponent<LabelBinder>().SetLabels(new object[] { Utils.XLAT("stronghold_buildinfo_uppercase_bonuses_rural_building") });

        Utils.SetLPY(header, ypos);
        ypos -= header.GetComponent<UIWidget>().height;

        // The header is tracked with the rows, so the next Show destroys it too.
        items.Add(header);

        foreach (var var in citylevel)
        {
            var data = var as StrongholdInfoDlg.BuildingLevelInfo;
            GameObject go = Utils.DuplicateGOB(mBuildingItemPrefab);
            Utils.SetLPY(go, ypos);
            ypos -= offset;

            go.SetActive(true);
            StrongholdBuildingInfoItem info = go.GetComponent<StrongholdBuildingInfoItem>();
            info.SetDetails(Utils.XLAT(data.mName), data.mLevel);

            items.Add(go);
        }

        // Labels and values get different NGUI colour tags.
        string cityLocation = "[85847e]K:[f4b52d] " + CityManager.inst.Location.K + " [85847e]X:[f4b52d] " + CityManager.inst.Location.X + " [85847e]Y:[f4b52d] " + CityManager.inst.Location.Y;

        StrongholdMainPanelItem item = mCityPanel.GetComponent<StrongholdMainPanelItem>();
        // The kingdom name is looked up with K as a string key.
        item.SetDetails(CityManager.inst.GetName(), Utils.XLAT(ConfigManager.inst.DB_KingdomDefinitions[CityManager.inst.Location.K.ToString()].Name), cityLocation);

        // Benefit_ID_1 must parse as an int; the base total and the calculation are the march
        // capacity ones.
        DrawBenefit(buildingInfo.Benefit_Value_1, benefitNameLabel, benefitValueLabel, int.Parse(buildingInfo.Benefit_ID_1), "prop_march_capacity_base_value", "calc_march_capacity");

        int lv = CityManager.inst.GetHighestBuildingLevelFor("stronghold");
        // The level shown is the city's highest stronghold level, not buildingInfo's, and the text
        // puts it out of 30.
        mStrongholdLevel.text = string.Format("LV. {0}[aaaaaa]/30", lv);

        // Any earlier subscription is removed first, so a second Show without going back keeps a
        // single handler.
        GameEngine.Instance.events.OnCityRenamed -= OnCityRenamed;
        GameEngine.Instance.events.OnCityRenamed += OnCityRenamed;
    }

    public void OnBackBtnPressed()
    {
        // Unsubscribes before closing, so the closed dialog no longer receives renames.
        GameEngine.Instance.events.OnCityRenamed -= OnCityRenamed;
        UIManager.inst.CloseDlg();
    }

    public void OnRenameCityBtnPressed()
    {
        UIManager.inst.OpenDlg("CityInfoRename", null, true, true, true);
    }

    public void OnMoreInfoBtnPressed()
    {
        BuildingInfoMoreInfoBasePopup.Parameter param = new BuildingInfoMoreInfoBasePopup.Parameter();
        param.info = this.buildingInfo;
        UIManager.inst.OpenPopup("BuildingInfo/BuildingInfoMoreInfoBasePopup", param);
    }

    public void OnCancelUpgradeBtnPressed()
    {
        MessageBoxWithIconAnd2Buttons box = PopupManager.Instance.Open<MessageBoxWithIconAnd2Buttons>("MessageBoxWithIconAnd2Buttons");

        // Uses fixed English text and no icon; YES runs OnCancelConstructionYes and NO has no
        // callback.
        box.Initialize("CANCEL BUILDNG?",
                       "Do you really want to cancel building?", "[ff0000] Only half of resource you spent for it will be returned.[-]",
                       "YES", "NO", OnCancelConstructionYes, null, string.Empty);
    }

    private void OnCancelConstructionYes()
    {
        // Cancels the statically selected building rather than buildingItem; once CancelBuild
        // calls back, the rename handler is dropped before the dialog closes.
        CityManager.inst.CancelBuild(BuildingController.mSelectedBuildingItem.mID, () =>
        {
            GameEngine.Instance.events.OnCityRenamed -= OnCityRenamed;
            UIManager.inst.CloseDlg();
        });
    }

    public void OnCityRenamed(string newName)
    {
        // A rename rewrites only the name label, with a localized prefix and the new name in grey.
        mDetailsCityPanel.mCityName.text = Utils.XLAT("City Name") + ": [aaaaaa]" + newName;
    }
    #region draw benifit util

    /// <summary>
    /// Builds the same text as the base dialog's version, except that prefix stays empty. The label
    /// is the value followed directly by the absolute gap to the calculated final value: value 10
    /// and final 15 give display(10) then display(5, true).
    /// </summary>
    private void DrawBenefit(double benifitValue, UILabel nameLabel, UILabel valueLabel, int benefitInternalID, string benefitID, string caclID, UITexture texture = null)
    {
        PropertyDefinition def = ConfigManager.inst.DB_Properties[benefitInternalID];

        nameLabel.text = def.Name;

        if (texture != null)
            BuilderFactory.Instance.HandyBuild((UIWidget)texture, def.ImagePath, (System.Action<bool>)null, true);

        double value = benifitValue;
        string prefix = string.Empty;
        float baseValue = 0f;
        baseValue = DBManager.inst.DB_Local_Benefit.Get(benefitID).total;

        float finalValue = ConfigManager.inst.DB_BenefitCalc.GetFinalData(baseValue, caclID);

        if (def.Format == PropertyDefinition.FormatType.Percent)
        {
            valueLabel.text = def.ConvertToDisplayString(value) + prefix + def.ConvertToDisplayString(System.Math.Abs(finalValue - value), true);
        }
        else
        {
            valueLabel.text = def.ConvertToDisplayString(value) + prefix + def.ConvertToDisplayString(System.Math.Abs(finalValue - value), true);
        }
    }

    #endregion

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        // Read on open, so that a show without a parameter (back from the rename) keeps the building.
        buildingItem = (orgParam as Parameter).buildingItem;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        var infoKey = buildingItem.mType + "_" + buildingItem.mLevel.ToString();
        // BuildingInfo is read on every show, before Show needs it for the benefit line.
        buildingInfo = ConfigManager.inst.DB_Building.GetData(infoKey);

        Show();
    }


    public class Parameter : UI.Dialog.DialogParameter
    {
        public CityManager.BuildingItem buildingItem;
    }

}
