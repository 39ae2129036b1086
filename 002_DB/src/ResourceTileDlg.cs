/*
 * Shows a dialog for one resource tile on the kingdom map. It shows gathering stats when the local
 * player's own march is gathering there, and instructions for occupying and seizing the tile
 * otherwise. OnShow stores the tile location from its Parameter, refreshes, loads the two
 * instruction banners and subscribes OnSecond to the one-second tick; OnHide releases the banners
 * and unsubscribes. FreshPanel re-reads the tile and its march on every run, so the tick keeps the
 * gathered amount and remaining time current. Reset wires the Panel references from fixed child
 * paths.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;

public class ResourceTileDlg : Dialog
{

    [SerializeField]
    private Panel panel;


    /// <summary>
    /// Only location persists between refreshes; tileData and marchData are overwritten by every
    /// FreshPanel call.
    /// </summary>
    private Data _data = new Data();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter parame = orgParam as Parameter;
        // If orgParam is not a Parameter, no refresh happens here, but the tick is still
        // subscribed and later refreshes use whatever location _data already holds.
        if (parame != null)
        {
            _data.location = parame.location;
            FreshPanel();
        }

        BuilderFactory.Instance.Build(panel.TT_noMarchTexture1, "Texture/GUI_Textures/Banner_Instrucitons_Occupy_Res_Tiles");
        BuilderFactory.Instance.Build(panel.TT_noMarchTexture2, "Texture/GUI_Textures/Banner_Instrucitons_Grab_Res_Tiles");

        // Must stay paired with the removal in OnHide; otherwise OnSecond keeps refreshing the
        // panel after the dialog is hidden.
        Oscillator.Instance.secondEvent += OnSecond;
    }
    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        BuilderFactory.Instance.Release(panel.TT_noMarchTexture1);
        BuilderFactory.Instance.Release(panel.TT_noMarchTexture2);
        Oscillator.Instance.secondEvent -= OnSecond;
    }


    public void FreshPanel()
    {
        // Looked up again on each call, so the panel follows changes to the tile or its march
        // while the dialog is open.
        _data.tileData = PVPMapData.Instance.GetTileAt(_data.location);
        _data.marchData = DBManager.inst.DB_March.Get(_data.tileData.MarchID);

        // The tile level fills the num placeholder in the localized titles, both here and for
        // marchTitle further down.
        Dictionary<string, string> para = new Dictionary<string, string>();
        para.Add("num", _data.tileData.Level.ToString());
        // Tile types other than the four resources leave the title unchanged, and the instructions
        // branch below replaces this title again.
        switch (_data.tileData.TileType)
        {
            case TileType.Resource1:
                panel.title.text = ScriptLocalization.GetWithPara("kingdom_gather_farm_title", para);
                break;
            case TileType.Resource2:
                panel.title.text = ScriptLocalization.GetWithPara("kingdom_gather_sawmill_title", para);
                break;
            case TileType.Resource3:
                panel.title.text = ScriptLocalization.GetWithPara("kingdom_gather_mine_title", para);
                break;
            case TileType.Resource4:
                panel.title.text = ScriptLocalization.GetWithPara("kingdom_gather_house_title", para);
                break;
        }

        // The gathering view is shown only when a march exists, belongs to the local player and is
        // in the gathering state. Any other case, including another player's march on the tile,
        // shows the instructions.
        if (_data.marchData == null || _data.marchData.ownerUid != PlayerData.inst.uid || (_data.marchData != null && _data.marchData.state != MarchData.MarchState.gathering))//noMarch
        {
            panel.MarchContainer.gameObject.SetActive(false);
            panel.NoMarchContainer.gameObject.SetActive(true);


            switch (_data.tileData.TileType)
            {
                case TileType.Resource1:
                    panel.title.text = Utils.XLAT("kingdom_gather_instructions_food_title");
                    panel.noMarchSubTitle1.text = Utils.XLAT("kingdom_gather_occupy_farm_subtitle");
                    panel.noMarchDes1.text = Utils.XLAT("kingdom_gather_occupy_farm_instructions");
                    panel.noMarchSubTitle2.text = Utils.XLAT("kingdom_gather_seize_farm_subtitle");
                    panel.noMarchDes2.text = Utils.XLAT("kingdom_gather_seize_farm_instructions");
                    break;
                case TileType.Resource2:
                    panel.title.text = Utils.XLAT("kingdom_gather_instructions_wood_title");
                    panel.noMarchSubTitle1.text = Utils.XLAT("kingdom_gather_occupy_sawmill_subtitle");
                    panel.noMarchDes1.text = Utils.XLAT("kingdom_gather_occupy_sawmill_instructions");
                    panel.noMarchSubTitle2.text = Utils.XLAT("kingdom_gather_seize_sawmill_subtitle");
                    panel.noMarchDes2.text = Utils.XLAT("kingdom_gather_seize_sawmill_instructions");
                    break;
                case TileType.Resource3:
                    panel.title.text = Utils.XLAT("kingdom_gather_instructions_ore_title");
                    panel.noMarchSubTitle1.text = Utils.XLAT("kingdom_gather_occupy_mine_subtitle");
                    panel.noMarchDes1.text = Utils.XLAT("kingdom_gather_occupy_mine_instructions");
                    panel.noMarchSubTitle2.text = Utils.XLAT("kingdom_gather_seize_mine_subtitle");
                    panel.noMarchDes2.text = Utils.XLAT("kingdom_gather_seize_mine_instructions");
                    break;
                case TileType.Resource4:
                    panel.title.text = Utils.XLAT("kingdom_gather_instructions_silver_title");
                    panel.noMarchSubTitle1.text = Utils.XLAT("kingdom_gather_occupy_house_subtitle");
                    panel.noMarchDes1.text = Utils.XLAT("kingdom_gather_occupy_house_instructions");
                    panel.noMarchSubTitle2.text = Utils.XLAT("kingdom_gather_seize_house_subtitle");
                    panel.noMarchDes2.text = Utils.XLAT("kingdom_gather_seize_house_instructions");
                    break;
            }
        }
        else
        {
            panel.NoMarchContainer.gameObject.SetActive(false);
            panel.MarchContainer.gameObject.SetActive(true);

            switch (_data.tileData.TileType)
            {
                case TileType.Resource1:
                    panel.marchTitle.text = ScriptLocalization.GetWithPara("kingdom_gather_farm_title", para);
                    break;
                case TileType.Resource2:
                    panel.marchTitle.text = ScriptLocalization.GetWithPara("kingdom_gather_sawmill_title", para);
                    break;
                case TileType.Resource3:
                    panel.marchTitle.text = ScriptLocalization.GetWithPara("kingdom_gather_mine_title", para);
                    break;
                case TileType.Resource4:
                    panel.marchTitle.text = ScriptLocalization.GetWithPara("kingdom_gather_house_title", para);
                    break;
            }

            panel.resourceIcon.spriteName = GetSpriteNameByTileType(_data.tileData.TileType);
            panel.resourceTotlaCount.text = _data.tileData.Value.ToString();

            // Converts the march's total troop load into units of this resource by dividing by the
            // per-unit load from config, using integer division. For example, a load of 10000 on a
            // farm with food_load 5 gives 2000.
            int troop_count = _data.marchData.CalculateTroopLoad();
            switch (_data.tileData.TileType)
            {
                case TileType.Resource1:
                    troop_count = troop_count / ConfigManager.inst.DB_GameConfig.GetData("food_load").ValueInt;
                    break;
                case TileType.Resource2:
                    troop_count = troop_count / ConfigManager.inst.DB_GameConfig.GetData("wood_load").ValueInt;
                    break;
                case TileType.Resource3:
                    troop_count = troop_count / ConfigManager.inst.DB_GameConfig.GetData("ore_load").ValueInt;
                    break;
                case TileType.Resource4:
                    troop_count = troop_count / ConfigManager.inst.DB_GameConfig.GetData("silver_load").ValueInt;
                    break;

            }

            // Caps the amount at what the tile still holds: with 2000 carried and a tile Value of
            // 1500, troop_count becomes 1500.
            troop_count = Mathf.Min(troop_count, _data.tileData.Value);


            // Seconds elapsed since the march started, measured in server time.
            float leftTime = NetServerTime.inst.ServerTimestamp - _data.marchData.startTime;

            // Treats gathering as linear over the march duration: 1800 seconds into a 3600-second
            // march with troop_count 1500 gives 750, truncated to an int.
            int gathered = (int)(leftTime / (_data.marchData.timeDuration.duration) * troop_count);

            panel.gatherdCount.text = Utils.FormatThousands(gathered.ToString());
            // The base rate is per second and comes from tile statistics; it is 0 when no config
            // row is found.
            float baseGatherRate = GetBaseGatherRate();
            // The default current rate is troop_count spread over the march duration, per second.
            // A gather_rate entry in the battle log replaces it.
            float curGatherRate = _data.marchData.timeDuration.oneOverTimeDuration * troop_count;
            if (_data.marchData.battleLog != null && _data.marchData.battleLog.ContainsKey("gather_rate"))
            {
                curGatherRate = float.Parse(_data.marchData.battleLog["gather_rate"].ToString());
            }
            // Clamping to the base rate keeps the bonus shown below from going negative.
            if (curGatherRate == 0 || curGatherRate < baseGatherRate)
                curGatherRate = baseGatherRate;
            // Per-second rates are multiplied by 3600 to display them per hour.
            panel.gatherSpeed.text = string.Format("{0}/h", Utils.FormatThousands((baseGatherRate * 3600).ToString()));
            // The bonus is rounded half up by adding 0.5 before the int cast. A difference of
            // 0.10015 per second gives 360.54, plus 0.5 is 361.04, shown as 361.
            panel.gatherSpeedBounes.text = string.Format("+ {0}/h", Utils.FormatThousands(((int)((curGatherRate - baseGatherRate) * 3600 + 0.5f)).ToString()));
            panel.troopCount.text = _data.marchData.troopsInfo.totalCount.ToString();
            // The remaining time is the march end time minus the current server time, recomputed
            // on every tick.
            panel.getherTime.text = Utils.FormatTime(_data.marchData.endTime - NetServerTime.inst.ServerTimestamp);

            // Reopened on every refresh with the current march id, so the detail popup follows
            // this march.
            panel.marchDetail.OnOpen(new MarchDetailPopUp.Parameter()
            {
                marchId = _data.marchData.marchId
            });
        }
    }

    /// <summary>
    /// Handler for the one-second tick. The server time argument is not used, because FreshPanel
    /// reads NetServerTime itself.
    /// </summary>
    public void OnSecond(int serverTime)
    {
        FreshPanel();
    }

    /// <summary>
    /// Builds the statistics key from a per-type prefix and the tile level; for example, a
    /// Resource3 tile at level 4 reads mine_kingdom_4. Other tile types fall back to
    /// farm_kingdom_1.
    /// </summary>
    float GetBaseGatherRate()
    {
        float baseGatherRate = 0f;
        string configKey = "";
        switch (_data.tileData.TileType)
        {
            case TileType.Resource1:
                configKey = "farm_kingdom_" + _data.tileData.Level;
                break;
            case TileType.Resource2:
                configKey = "lumber_camp_kingdom_" + _data.tileData.Level;
                break;
            case TileType.Resource3:
                configKey = "mine_kingdom_" + _data.tileData.Level;
                break;
            case TileType.Resource4:
                configKey = "estate_kingdom_" + _data.tileData.Level;
                break;
            default:
                configKey = "farm_kingdom_1";
                break;
        }
        Tile_StatisticsInfo data = ConfigManager.inst.DB_Tile_Statistics.GetData(configKey);
        if (data != null)
            baseGatherRate = (float)data.Gathering_Rate;

        return baseGatherRate;
    }

    /// <summary>
    /// Maps the tile type to an atlas sprite name for the resource icon; non-resource types get the
    /// food icon.
    /// </summary>
    string GetSpriteNameByTileType(TileType type)
    {
        switch (type)
        {
            case TileType.Resource1:
                return "food_icon";
            case TileType.Resource2:
                return "wood_icon";
            case TileType.Resource3:
                return "ore_icon";
            case TileType.Resource4:
                return "sliver_icon";
            default:
                return "food_icon";
        }
    }

    /// <summary>
    /// Opens the boosts list filtered to general gather-speed boosts.
    /// </summary>
    public void OnBoostButtonClick()
    {
        BoostsItemsDlg.BoostListDialogParameter parame = new BoostsItemsDlg.BoostListDialogParameter();
        parame.Type = BoostCategory.general;
        parame.SubType = BoostType.gatherspeed;
        UIManager.inst.OpenDlg("Boost/Boosts_Items", parame, true, true, true);
    }

    public void OnBackButtonClick()
    {
        UIManager.inst.BackToPreDlg();
    }
    public void OnCloseButtonClick()
    {
        UIManager.inst.CloseDlg();
    }




    #region unity
    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset. It fills panel from
    /// fixed child paths, so renaming or moving a child makes transform.Find return null, and the
    /// .gameObject access then throws.
    /// </summary>
    public void Reset()
    {
        GameObject go;

        //container
        go = transform.Find("Container/Background/Title_Label").gameObject;
        panel.title = go.GetComponent<UILabel>();
        //marchContainer
        go = transform.Find("Container/MarchContainer").gameObject;
        panel.MarchContainer = go.transform;

        go = transform.Find("Container/MarchContainer/Content/Dialog_Screen_Small_L/Dialog_Small_L/Title_Label").gameObject;
        panel.marchTitle = go.GetComponent<UILabel>();

        go = transform.Find("Container/MarchContainer/Content/TopInfo/ResAmount/ResIcon").gameObject;
        panel.resourceIcon = go.GetComponent<UISprite>();
        go = transform.Find("Container/MarchContainer/Content/TopInfo/ResAmount/ResValue").gameObject;
        panel.resourceTotlaCount = go.GetComponent<UILabel>();

        go = transform.Find("Container/MarchContainer/Content/TopInfo/Gathered/Value").gameObject;
        panel.gatherdCount = go.GetComponent<UILabel>();

        go = transform.Find("Container/MarchContainer/Content/TopInfo/GatherSpeed/Value1").gameObject;
        panel.gatherSpeed = go.GetComponent<UILabel>();

        go = transform.Find("Container/MarchContainer/Content/TopInfo/GatherSpeed/Value2").gameObject;
        panel.gatherSpeedBounes = go.GetComponent<UILabel>();

        go = transform.Find("Container/MarchContainer/Content/TopInfo/TroopAmount/TroopValue").gameObject;
        panel.troopCount = go.GetComponent<UILabel>();

        go = transform.Find("Container/MarchContainer/Content/TopInfo/GatherRemainingTime/Value").gameObject;
        panel.getherTime = go.GetComponent<UILabel>();

        go = transform.Find("Container/MarchContainer/MarchDetailPopUp").gameObject;
        panel.marchDetail = go.GetComponent<MarchDetailPopUp>();


        //no March
        go = transform.Find("Container/NoMarchContainer").gameObject;
        panel.NoMarchContainer = go.transform;

        go = transform.Find("Container/NoMarchContainer/Occupy Farm/TitleName").gameObject;
        panel.noMarchSubTitle1 = go.GetComponent<UILabel>();
        go = transform.Find("Container/NoMarchContainer/Occupy Farm/text").gameObject;
        panel.noMarchDes1 = go.GetComponent<UILabel>();

        go = transform.Find("Container/NoMarchContainer/Grab Farm/TitleName").gameObject;
        panel.noMarchSubTitle2 = go.GetComponent<UILabel>();
        go = transform.Find("Container/NoMarchContainer/Grab Farm/text").gameObject;
        panel.noMarchDes2 = go.GetComponent<UILabel>();


    }
    #endregion

    #region dataclass
    /// <summary>
    /// Per-dialog state: the tile location from the caller, plus the tile and march last read by
    /// FreshPanel.
    /// </summary>
    protected class Data
    {
        public Coordinate location;
        public TileData tileData;
        public MarchData marchData;
    }

    /// <summary>
    /// Serializable so Unity saves these widget references with the dialog; Reset or the inspector
    /// fills them.
    /// </summary>
    [System.Serializable]
    protected class Panel
    {
        public UILabel title;
		
		public Transform MarchContainer;
        public UILabel marchTitle;
        public UISprite resourceIcon;
        public UILabel resourceTotlaCount;
        public UILabel gatherdCount;
        public UILabel gatherSpeed;
        public UILabel gatherSpeedBounes;
        public UILabel troopCount;
        public UILabel getherTime;

        public MarchDetailPopUp marchDetail;


		public Transform NoMarchContainer;
        public UITexture TT_noMarchTexture1;
        public UITexture TT_noMarchTexture2;
        public UILabel noMarchSubTitle1;
        public UILabel noMarchSubTitle2;
        public UILabel noMarchDes1;
        public UILabel noMarchDes2;
    }

    /// <summary>
    /// Passed to OnShow; location selects which map tile the dialog describes.
    /// </summary>
    public class Parameter : Dialog.DialogParameter
    {
        public Coordinate location;
    }
    #endregion
}
