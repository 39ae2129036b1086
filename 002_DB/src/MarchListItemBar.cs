/*
 * Renders the rows of a march list and the troop and legend entries of march details, loading
 * unit, legend and march records from the config and data managers. A MarchListItemBar is bound to
 * a march by setting marchId, which caches the MarchData and paints it at once. While enabled, the
 * bar also repaints on every second tick from the Oscillator. Each repaint refreshes the labels,
 * icon, progress bar and button visibility from the cached data. The button handlers open popups,
 * recall the march or move the map, all keyed by the same march id.
 */
using UnityEngine;
using DB;
using UI;

/// <summary>
/// A troop slot filled through two write-only properties: setting troopID loads the unit's portrait
/// and localized name, and setting troopCount fills the count label.
/// </summary>
public class MarchDetailSlot : MonoBehaviour
{
    private const string TEXTURE_PATH_PRE = "Texture/Unit/portrait_unit_";

    public UITexture TT_troopIcon;
    public UILabel LB_troopName;
    public UILabel LB_troopCount;

    public string troopID
    {
        set
        {
            // The unit statistics row is looked up by the assigned id, and its Image and ID fields
            // drive both the texture path and the localization key.
            var info = ConfigManager.inst.DB_Unit_Statistics.GetData(value);

            // The portrait path is the prefix plus the unit's image name, so an Image of "abc"
            // loads "Texture/Unit/portrait_unit_abc".
            BuilderFactory.Instance.HandyBuild(TT_troopIcon, string.Format("{0}{1}", TEXTURE_PATH_PRE, info.Image), null);

            // The localization key is the unit ID with "_name" appended.
            LB_troopName.text = I2.Loc.ScriptLocalization.Get(string.Format("{0}{1}", info.ID, "_name"));
        }
    }

    public int troopCount
    {
        set
        {
            // Unlike MarchTroopItemUI, the count here goes through
            // Utils.ConvertNumberToNormalString rather than a plain ToString.
            LB_troopCount.text = Utils.ConvertNumberToNormalString(value);
        }
    }
}

public class MarchLegendItemUI : MonoBehaviour
{
    public UITexture legendIconTexture;
    public UILabel legendLevel;
    public UILabel legendPower;
    public GameObject content;

    /// <summary>
    /// Looks up the legend's config entry by LegendID for its icon, while level and power come
    /// straight from the passed data; a level of 5 shows as "Lv.5".
    /// </summary>
    public void SetLengendInfo(LegendData src)
    {
        var legenInfo = ConfigManager.inst.DB_Legend.GetLegendInfo(src.LegendID);
        legendLevel.text = "Lv." + src.Level;
        legendPower.text = src.Power.ToString();
        BuilderFactory.Instance.HandyBuild(legendIconTexture, legenInfo.Icon, null);
    }

    /// <summary>
    /// Releases the built icon texture and hides the content object; SetLengendInfo does not
    /// reactivate it.
    /// </summary>
    public void Clear()
    {
        BuilderFactory.Instance.Release(legendIconTexture);
        NGUITools.SetActive( content, false );
    }
}

public class MarchTroopItemUI : MonoBehaviour
{
    private const string TEXTURE_PATH_PRE = "Texture/Unit/portrait_unit_";

    public UITexture troopIcon;
    public UILabel troopName;
    public UILabel troopCount;
    public GameObject content;

    /// <summary>
    /// Uses the same portrait path prefix and "_name" key rule as MarchDetailSlot, but shows the
    /// count unformatted.
    /// </summary>
    public void SetTroopInfo(Unit_StatisticsInfo unit, int count)
    {
        BuilderFactory.Instance.HandyBuild(troopIcon, string.Format("{0}{1}", TEXTURE_PATH_PRE, unit.Image), null);
        troopName.text = I2.Loc.ScriptLocalization.Get(string.Format("{0}{1}", unit.ID, "_name"));
        troopCount.text = count.ToString();
    }
    /// <summary>
    /// Releases the troop portrait and hides the content object.
    /// </summary>
    public void Clear()
    {
        BuilderFactory.Instance.Release(troopIcon);
        NGUITools.SetActive( content, false );
    }
}

public class MarchListItemBar : MonoBehaviour
{
    #region Inspector
    /// <summary>
    /// Groups the inspector references in one serialized object so they appear together in the
    /// editor.
    /// </summary>
    [SerializeField]
    private Panel panel;
    [System.Serializable]
    protected class Panel
    {
        public UISprite playerIcon;
        public UILabel marchType;
        public UILabel title;
        public UILabel coordinateK;
        public UILabel coordinateX;
        public UILabel coordinateY;
        public GameObject marchProgressContainer;
        public UILabel marchProgressDescription;
        public UILabel marchProgessInfo;
        public UISlider marchProgressBar;
        public UILabel troopsCount;
        public UIButton BT_Cancle;
        public UIButton BT_SpeedUp;
        public UIButton BT_Info;
        public UIButton BT_Goto;
    }

    /// <summary>
    /// Mask of the moving states; PressGotoButton follows the troops on the map when the march
    /// state shares a bit with it.
    /// </summary>
    DB.MarchData.MarchState   GoTroopsState  = DB.MarchData.MarchState.marching | DB.MarchData.MarchState.returning;

    #endregion

    /// <summary>
    /// 状态初始值
    /// </summary>
    public const DB.MarchData.MarchState STATE_NOT_UPDATE = DB.MarchData.MarchState.invalid;
    /// <summary>
    /// 这些状态下不显示进度条
    /// </summary>
    public const DB.MarchData.MarchState STATE_NOT_SHOW_PROGRESS_BAR =
             DB.MarchData.MarchState.staying |
             DB.MarchData.MarchState.finalizing |
             DB.MarchData.MarchState.failed |
             DB.MarchData.MarchState.success |
             DB.MarchData.MarchState.done |
             DB.MarchData.MarchState.invalid;

    private DB.MarchData _marchData;
    private long         _marchId;

    /// <summary>
    /// A nonzero id loads the march from DB_March and paints it immediately with the current server
    /// time. Zero clears the cached data, so later ticks return early in SetInfo.
    /// </summary>
    public long marchId
    {
        get
        {
            return _marchId;
        }
        set
        {
            _marchId = value;
            if (_marchId != 0)
            {
                _marchData = DB.DBManager.inst.DB_March.Get(_marchId);
                SetInfo(NetServerTime.inst.ServerTimestamp);
            }
            else
                _marchData = null;
        }
    }

    /// <summary>
    /// Subscribes to the once-per-second tick while enabled, and OnDisable removes the same
    /// handler, so hidden bars stop repainting and re-enabling does not add a second subscription.
    /// </summary>
    public void OnEnable()
    {
        Oscillator.Instance.secondEvent += OnSecond;
    }

    public void OnDisable()
    {
        Oscillator.Instance.secondEvent -= OnSecond;
    }

    public void OnSecond(int serverTime)
    {
        SetInfo(serverTime);
    }

    /// <summary>
    /// Repaints every part of the row from the cached march; it does nothing until marchId has been
    /// set to a nonzero id.
    /// </summary>
    private void SetInfo(int serverTime)
    {
        if (_marchData == null)
            return;

        panel.marchType.text = GetTypeName(_marchData.type);
        panel.title.text = GetTitleInfo(_marchData.state);
        panel.coordinateK.text = _marchData.endLocation.K.ToString();
        panel.coordinateX.text = _marchData.endLocation.X.ToString();
        panel.coordinateY.text = _marchData.endLocation.Y.ToString();

        RefreshMarchIcon();

        // The progress block is shown only when the state shares no bit with
        // STATE_NOT_SHOW_PROGRESS_BAR.
        if ((_marchData.state & STATE_NOT_SHOW_PROGRESS_BAR) == 0)
        {
            panel.marchProgressContainer.SetActive(true);
            panel.marchProgressDescription.text = GetProgressState(_marchData.state);

            int leftTime = _marchData.endTime - serverTime;
            // Past the end time the remaining time is clamped to zero: with endTime 200 and
            // serverTime 230, the timer shows FormatTime(0) instead of a negative value.
            if (leftTime < 0) leftTime = 0;
            panel.marchProgessInfo.text = Utils.FormatTime(leftTime);

            // Elapsed time is multiplied by the precomputed reciprocal of the duration: start 100,
            // now 130 and duration 60 give 30 × (1/60) = 0.5.
            panel.marchProgressBar.value = (serverTime - _marchData.startTime) * _marchData.timeDuration.oneOverTimeDuration;
        }
        else
        {
            panel.marchProgressContainer.SetActive(false);
        }
        panel.troopsCount.text = _marchData.troopsInfo.totalCount.ToString();
        // Recall is offered while marching, scouting or waiting, and speed-up while marching or
        // returning, both tested with bitwise AND on the state.
        panel.BT_Cancle.gameObject.SetActive((_marchData.state & (DB.MarchData.MarchState.marching | DB.MarchData.MarchState.scouting | DB.MarchData.MarchState.waiting)) > 0);
        panel.BT_SpeedUp.gameObject.SetActive((_marchData.state & (DB.MarchData.MarchState.marching | DB.MarchData.MarchState.returning)) > 0);

        // 联盟集结行军到达集结点之前不能召回和加速
        if (_marchData.type == DB.MarchData.MarchType.rally && _marchData.state == DB.MarchData.MarchState.marching)
        {
            // This override runs after the flag-based SetActive calls so that it wins. Its test is
            // an exact equality with marching, unlike the bit tests above.
            panel.BT_Cancle.gameObject.SetActive(false);
            panel.BT_SpeedUp.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Chooses the row icon from the march type, and for gather marches from the map tile at the
    /// destination. Unknown types, unknown tile types and a missing tile fall back to
    /// "icon_missing".
    /// </summary>
    void RefreshMarchIcon()
    {
        switch (_marchData.type)
        {
            case DB.MarchData.MarchType.attack:
            case DB.MarchData.MarchType.city_attack:
            case DB.MarchData.MarchType.encamp_attack:
                case DB.MarchData.MarchType.gather_attack:
                    {
                        panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
                        panel.playerIcon.spriteName = "item_icon_combat";
                    }
                break;
            case DB.MarchData.MarchType.encamp:
                {
                    panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
                    panel.playerIcon.spriteName = "kingdom_map_btn";
                }
                break;
            case DB.MarchData.MarchType.gather:
                {
                    // The gather icon depends on which resource tile lies at the march's end
                    // location, so the tile is looked up in the PVP map data.
                    var tile = PVPMapData.Instance.GetReferenceAt(_marchData.endLocation);
                    if (tile != null)
                    {
                        switch (tile.TileType)
                        {
                            case TileType.Resource1:
                                {
                                    panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
                                    panel.playerIcon.spriteName = "food_icon";
                                }
                                break;
                            case TileType.Resource2:
                                {
                                    panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
                                    panel.playerIcon.spriteName = "wood_icon";
                                }
                                break;
                            case TileType.Resource3:
                                {
                                    panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
                                    panel.playerIcon.spriteName = "ore_icon";
                                }
                                break;
                            case TileType.Resource4:
                                {
                                    panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
                                    panel.playerIcon.spriteName = "silver_icon";
                                }
                                break;
                            case TileType.City:
                                {
                                    // City tiles are the one case that uses the atlasGUI_2 atlas;
                                    // every other icon comes from atlasBasicGui.
                                    panel.playerIcon.atlas = UIManager.inst.atlasGUI_2;
                                    panel.playerIcon.spriteName = "icon_my_city";
                                }
                                break;
                            default:
                                {
                                    panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
                                    panel.playerIcon.spriteName = "icon_missing";
                                }
                                break;
                        }
                    }
                    else
                    {
                        panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
                        panel.playerIcon.spriteName = "icon_missing";
                    }
                }
                break;
            case DB.MarchData.MarchType.wonder_attack:
                {
                    panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
                    panel.playerIcon.spriteName = "icons_mini_honor";
                }
                break;
            case DB.MarchData.MarchType.scout:
                {
                    panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
                    panel.playerIcon.spriteName = "icon_help";
                }
                break;
            case DB.MarchData.MarchType.rally:
                {
                    panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
                    panel.playerIcon.spriteName = "war_rally_icon";
                }
                break;
            case DB.MarchData.MarchType.reinforce:
                {
                    panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
                    panel.playerIcon.spriteName = "reinforce_icon";
                }
                break;
			case DB.MarchData.MarchType.trade:
			{
				panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
				panel.playerIcon.spriteName = "trading_icon";
			}
				break;
            default:
                {
                    panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
                    panel.playerIcon.spriteName = "icon_missing";
                }
                break;
        }
    }
    
    /// <summary>
    /// Returns fixed English text for the attack group, encamp, gather and scout types; any other
    /// type is shown by its enum name.
    /// </summary>
    private string GetTypeName(DB.MarchData.MarchType type)
    {
        switch (type)
        {
            case MarchData.MarchType.attack:
            case DB.MarchData.MarchType.city_attack:
            case DB.MarchData.MarchType.encamp_attack:
            case DB.MarchData.MarchType.gather_attack:
                return "Attacking";
            case MarchData.MarchType.encamp:
                return "Encamping";
            case MarchData.MarchType.gather:
                return "Gathering";
            case MarchData.MarchType.scout:
                return "Scouting";
            default:
                return type.ToString();
        }
    }

    /// <summary>
    /// The title and the progress description both show the raw enum name of the state.
    /// </summary>
    private string GetTitleInfo(DB.MarchData.MarchState state)
    {
        return state.ToString();
    }

    private string GetProgressState(DB.MarchData.MarchState state)
    {
        return state.ToString();
    }

    /// <summary>
    /// Recalls by the stored id, but only after a march record has been loaded.
    /// </summary>
    public void PressCancleButton()
    {
        if (_marchData != null)
        {
            GameEngine.Instance.marchSystem.Recall(_marchId);
        }
    }

    public void PressSpeedUpButton()
    {

        MarchSpeedUpPopup.Parameter para = new MarchSpeedUpPopup.Parameter();
        // Fetches the march again from DB_March instead of using the cached _marchData, and passes
        // it to the speed-up popup.
        para.marchData = DBManager.inst.DB_March.Get(_marchId);
        UIManager.inst.OpenPopup("MarchSpeedUpPopup", para);
    }

    /// <summary>
    /// Passes only the id; the detail popup receives no march data.
    /// </summary>
    public void PressInfoButton()
    {
        MarchDetailPopUp.Parameter para = new MarchDetailPopUp.Parameter();
        para.marchId = _marchId;
        UIManager.inst.OpenPopup("MarchDetailPopUp", para);
    }

    /// <summary>
    /// Acts only in PVP mode with a loaded march, and closes the current dialog before moving the
    /// view.
    /// </summary>
    public void PressGotoButton()
    {
        if (_marchData == null || GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
            return;

        UIManager.inst.CloseDlg(null);

        // A moving march (marching or returning) opens the army circle on its troops; any other
        // state centers the map on its target location.
        if ((_marchData.state & GoTroopsState) > 0)
        {
            UIManager.inst.OpenKingdomArmyCircle(_marchData.marchId);
        }
        else
        {
            PVPSystem.inst.Map.GotoLocation(_marchData.targetLocation, false);
        }
    }

    public void PressHeroButton()
    {

    }

}
