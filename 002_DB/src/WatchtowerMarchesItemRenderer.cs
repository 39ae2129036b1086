/*
 * Drives one row of the watchtower list for a single march or rally. SetData stores the entity and
 * loads its record from the DB. It then fills in the purpose text, target coordinates, progress
 * color, ignore and repatriate buttons, and owner portrait and name, several of these gated by
 * watchtower level, and draws the countdown once. While the row is enabled, Oscillator's
 * per-second event refreshes the progress bar and remaining time. Owner details come from DB_User,
 * or from a server request when the user is not cached. The buttons jump to the map, open a detail
 * popup, ignore the entity, or send reinforcements back.
 */
using UnityEngine;
using UI;
using System;
using System.Collections;
using System.Collections.Generic;
using DB;

public class WatchtowerMarchesItemRenderer : MonoBehaviour {
    public UIButton m_GotoButton;

    public UIButton m_InfoButton;

    public UILabel m_ToLabel;

    public UILabel m_LeftTimeLabel;

    public UISprite m_ProgressForeground;

    public UISlider m_ProgressBar;

    public UILabel m_PurposeLabel;

    public UITexture iconTexture;

    public UILabel ownerNameLable;

    public UIButton ignoreBtn;

    public UIButton repatriateBtn;

    /// <summary>
    /// SetData subscribes with +=, so each call to SetData adds one more handler.
    /// </summary>
    public event Action<Hashtable> OnMarchDetail;


    private WatchEntity m_Entity;

    /// <summary>
    /// SetData fills only one of marchData and rallyData, chosen by the entity type. The methods
    /// below pick a branch by m_Type or by checking marchData for null.
    /// </summary>
    public MarchData marchData {
        get; protected set;
    }

    public RallyData rallyData {
        get; protected set;
    }

    /// <summary>
    /// Decides whether OnEnable refreshes at once; only OnStart sets it.
    /// </summary>
    private bool m_Start = false;

    /// <summary>
    /// The color for the coordinate numbers, turned into an NGUI hex color tag in UpdateCoordinate.
    /// </summary>
    private Color32 COORDS_COLOR = new Color32(0xdd, 0xa4, 0x29, 0xff);

    public WatchEntity entity {
        get {
            return m_Entity;
        }
    }

    /// <summary>
    /// Subscribes on every enable and unsubscribes on disable, so ticks only reach rows that are
    /// visible.
    /// </summary>
    void OnEnable() {
        Oscillator.Instance.secondEvent += OnSecondHandler;
        if (m_Start) {
            OnSecondHandler(NetServerTime.inst.ServerTimestamp);
        }
    }

    void OnDisable() {
        Oscillator.Instance.secondEvent -= OnSecondHandler;
    }

    void OnStart() {
        OnSecondHandler(NetServerTime.inst.ServerTimestamp);
        m_Start = true;
    }

    /// <summary>
    /// Progress is (now - start) / (end - start), clamped to the range 0 to 1. For example, start
    /// 1000, end 1600 and now 1300 give 0.5 with 300 seconds left; once the end has passed, the
    /// time shown stays at 0. Below Level_3 the bar shows 0 with the unlock text.
    /// </summary>
    void OnSecondHandler(int timeStamp) {
        if (m_Entity.m_Type == WatchType.March) {
            int level = WatchtowerUtilities.GetWatchtowerLevel();
            if (level >= WatchtowerUtilities.Level_3) {
                int startTime = marchData.startTime;
                int endTime = marchData.endTime;
                // If end equals start, the float division yields infinity once now passes start,
                // and Clamp01 maps that to 1.
                float process = 1.0f * (timeStamp - startTime) / (endTime - startTime);
                m_ProgressBar.value = Mathf.Clamp01(process);
                int leftTime = endTime - timeStamp;
                string tempStr = Utils.XLAT("watchtower_march_arriving_in");
                m_LeftTimeLabel.text = tempStr + Utils.FormatTime(leftTime > 0 ? leftTime : 0, false);
            } else {
                m_ProgressBar.value = 0f;
                m_LeftTimeLabel.text = Utils.XLAT("watchtower_march_unlock_level3_requirement");
            }
            
        } else {
            int level = WatchtowerUtilities.GetWatchtowerLevel();
            if (level >= WatchtowerUtilities.Level_3) {
                int startTime = rallyData.waitTimeDuration.startTime;
                int endTime = rallyData.waitTimeDuration.endTime;
                float process = 1.0f * (timeStamp - startTime) / (endTime - startTime);
                m_ProgressBar.value = Mathf.Clamp01(process);
                int leftTime = endTime - timeStamp;
                string tempStr = Utils.XLAT("watchtower_march_rallying_time_remaining");
                m_LeftTimeLabel.text = tempStr + Utils.FormatTime(leftTime > 0 ? leftTime : 0, false);
            } else {
                m_ProgressBar.value = 0f;
                m_LeftTimeLabel.text = Utils.XLAT("watchtower_march_unlock_level3_requirement");
            }
        }
    }

    /// <summary>
    /// The record must be loaded before the Update calls, because they all read marchData or
    /// rallyData. The final tick fills the countdown before the first second event arrives.
    /// </summary>
    public void SetData(WatchEntity entity, Action<Hashtable> onMarchDetail) {
        OnMarchDetail += onMarchDetail;

        m_Entity = entity;


        if (m_Entity.m_Type == WatchType.March) {
            marchData = DB.DBManager.inst.DB_March.Get(m_Entity.m_Id);
        } else {
            rallyData = DB.DBManager.inst.DB_Rally.Get(m_Entity.m_Id);
        }

        int towLevel = WatchtowerUtilities.GetWatchtowerLevel();

        UpdateMarchType(towLevel);
        UpdateCoordinate(towLevel);
        UpdateProgressBar(towLevel);
        UpdateIgnoreBtn();
        UpdateRepatriateBtn();
        UpdateUserInfo();


        OnSecondHandler(NetServerTime.inst.ServerTimestamp);
    }

    #region IgnoreBtn
    /// <summary>
    /// Hidden when the entity is already in IgnorMap, and always hidden for trade marches.
    /// </summary>
    void UpdateIgnoreBtn() {
        ignoreBtn.gameObject.SetActive(!WatchtowerUtilities.IgnorMap[entity]);
        if(marchData != null && marchData.type == MarchData.MarchType.trade) {
            ignoreBtn.gameObject.SetActive(false);
        }
    }
    #endregion

    #region Repatriate Btn

    /// <summary>
    /// Runs after UpdateIgnoreBtn, so its choices about the ignore button win. Reinforce marches
    /// show repatriate and hide ignore; fortress reinforcements hide both; other marches and all
    /// rallies hide repatriate.
    /// </summary>
    void UpdateRepatriateBtn() {
        if (m_Entity.m_Type == WatchType.March) {
            marchData = DB.DBManager.inst.DB_March.Get(m_Entity.m_Id);
            if(marchData.type == MarchData.MarchType.reinforce) {
                repatriateBtn.gameObject.SetActive(true);
                ignoreBtn.gameObject.SetActive(false);
            }else if(marchData.type == MarchData.MarchType.fortress_reinforce) {
                repatriateBtn.gameObject.SetActive(false);
                ignoreBtn.gameObject.SetActive(false);
            } else {
                repatriateBtn.gameObject.SetActive(false);
            }
        }else {
            repatriateBtn.gameObject.SetActive(false);
        }
    }
    #endregion

    /// <summary>
    /// When the owner is not in DB_User, it requests default info for that single uid. After a
    /// successful reply it runs SetUserInfo 0.01 seconds later.
    /// </summary>
    void UpdateUserInfo() {
        UserData userData;
        if(marchData != null) {
            userData = DBManager.inst.DB_User.Get(marchData.ownerUid);
        } else {
            userData = DBManager.inst.DB_User.Get(rallyData.ownerUid);
        }

        if (userData != null) {
            SetUserInfo();
        } else {
            Hashtable postData = new Hashtable();
            postData[NetWorkConstDefine.uids] = new List<long> { marchData != null ? marchData.ownerUid : rallyData.ownerUid };
            MessageHub.inst.GetPortByAction("PVP:getIncomingMarchOwnerDefaultInfo").SendRequest(postData, (result1, content1) => {
                if (result1) {
                    Utils.ExecuteInSecs(0.01f, SetUserInfo);
                }
            }, true);
        }
    }

    /// <summary>
    /// Re-reads the record and the owner from the DB. The name becomes "(acronym)" followed by
    /// userName when the alliance is found, or userName alone otherwise.
    /// </summary>
    void SetUserInfo() {
        if (m_Entity.m_Type == WatchType.March) {
            marchData = DB.DBManager.inst.DB_March.Get(m_Entity.m_Id);
            UserData ownerInfo = DB.DBManager.inst.DB_User.Get(marchData.ownerUid);
            AllianceData allianceInfo = DB.DBManager.inst.DB_Alliance.Get(marchData.ownerAllianceId);
            if (ownerInfo != null) {
                BuilderFactory.Instance.HandyBuild(iconTexture, "Texture/Hero/Portrait_Icon/player_portrait_icon_" + ownerInfo.portrait, null, true);
                ownerNameLable.text = allianceInfo != null ? string.Format("({0})", allianceInfo.allianceAcronym) + ownerInfo.userName : string.Empty + ownerInfo.userName;
            }
        } else {
            rallyData = DB.DBManager.inst.DB_Rally.Get(m_Entity.m_Id);
            UserData ownerInfo = DB.DBManager.inst.DB_User.Get(rallyData.ownerUid);
            AllianceData allianceInfo = DB.DBManager.inst.DB_Alliance.Get(rallyData.ownerAllianceId);
            if (ownerInfo != null) {
                BuilderFactory.Instance.HandyBuild(iconTexture, "Texture/Hero/Portrait_Icon/player_portrait_icon_" + ownerInfo.portrait, null, true);
                ownerNameLable.text = allianceInfo != null ? string.Format("({0})", allianceInfo.allianceAcronym) + ownerInfo.userName : string.Empty + ownerInfo.userName;
            }
        }
    }

    /// <summary>
    /// A march goes to its end location and a rally to its owner's city. The target is stored in
    /// PVPMap.PendingGotoRequest, the world map is loaded if the game is not in PVP mode, and then
    /// the dialog is closed.
    /// </summary>
    public void OnGotoClick() {
        if (m_Entity.m_Type == WatchType.March) {
            PVPMap.PendingGotoRequest = marchData.endLocation;
        } else {
            CityData tempCity = DB.DBManager.inst.DB_City.Get(rallyData.ownerCityId);
            PVPMap.PendingGotoRequest = tempCity.cityLocation;
        }


        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode) {
            CitadelSystem.inst.OnLoadWorldMap();
        }
        UIManager.inst.CloseDlg(null);
    }

    /// <summary>
    /// Check order matters: trade, reinforce and scout are tested before isNormalAttack.
    /// rally_attack and fortress_reinforce are reached only when isNormalAttack is false, and any
    /// other march falls back to the attack text.
    /// </summary>
    void UpdateMarchType(int towerLevel) {
        if (towerLevel < WatchtowerUtilities.Level_0) {
            m_PurposeLabel.text = "Activity";
        } else if (m_Entity.m_Type == WatchType.March) {
            if (marchData.type == MarchData.MarchType.trade) {
                m_PurposeLabel.text = Utils.XLAT("watchtower_march_trade");
            } else if (marchData.type == MarchData.MarchType.reinforce) {
                m_PurposeLabel.text = Utils.XLAT("watchtower_march_reinforce");
            } else if (marchData.type == MarchData.MarchType.scout) {
                m_PurposeLabel.text = Utils.XLAT("watchtower_march_scout");
            } else if (marchData.isNormalAttack) {
                m_PurposeLabel.text = Utils.XLAT("watchtower_march_attack");
            } else if (marchData.type == MarchData.MarchType.rally_attack) {
                m_PurposeLabel.text = "War Rally";
            }else if(marchData.type == MarchData.MarchType.fortress_reinforce) {
                m_PurposeLabel.text = Utils.XLAT("watchtower_march_reinforce");
            }else {
                m_PurposeLabel.text = Utils.XLAT("watchtower_march_attack");
            }
            
        } else {
            m_PurposeLabel.text = Utils.XLAT("watchtower_march_rallying");
        }
    }

    /// <summary>
    /// From Level_0 up, K, X and Y are each wrapped in an NGUI color tag ending in [-]. Marches use
    /// endLocation and rallies use rallyData.location. Below Level_0 the text is cleared and Goto
    /// is hidden.
    /// </summary>
    void UpdateCoordinate(int towerLevel) {
        if (towerLevel >= WatchtowerUtilities.Level_0) {
            Coordinate coord;
            if (m_Entity.m_Type == WatchType.March) {
                coord = marchData.endLocation;
            } else {
                CityData tempCity = DB.DBManager.inst.DB_City.Get(rallyData.targetCityId);
                coord = rallyData.location;
            }

            uint rgb = Utils.GetRGBFromColor32(COORDS_COLOR);
            // The "X2" format gives uppercase hex with at least two digits, so the whole RGB value
            // is printed.
            string strColor = string.Format("[{0}]", rgb.ToString("X2"));

            m_ToLabel.text = string.Format(Utils.XLAT("id_target") + " K:{0}{1}{2} X:{3}{4}{5} Y:{6}{7}{8}", strColor, coord.K, "[-]", strColor, coord.X, "[-]", strColor, coord.Y, "[-]");
            m_GotoButton.gameObject.SetActive(true);
        } else {
            m_ToLabel.text = string.Empty;
            m_GotoButton.gameObject.SetActive(false);
            return;
        }
    }

    /// <summary>
    /// A march type that matches none of the branches keeps the sprite's current color. Below
    /// Level_3 only the unlock text is set.
    /// </summary>
    void UpdateProgressBar(int towerLevel) {
        if (towerLevel >= WatchtowerUtilities.Level_3) {
            if (m_Entity.m_Type == WatchType.March) {
                if (marchData.type == MarchData.MarchType.trade) {
                    m_ProgressForeground.color = WatchtowerUtilities.TRADE_COLOR;
                } else if (marchData.type == MarchData.MarchType.reinforce) {
                    m_ProgressForeground.color = WatchtowerUtilities.REINFORCE_COLOR;
                } else if(marchData.type == MarchData.MarchType.fortress_reinforce) {
                    m_ProgressForeground.color = WatchtowerUtilities.REINFORCE_COLOR;
                } else if (marchData.type == MarchData.MarchType.scout) {
                    m_ProgressForeground.color = WatchtowerUtilities.SCOUT_COLOR;
                } else if (marchData.isNormalAttack) {
                    m_ProgressForeground.color = WatchtowerUtilities.ATTACK_COLOR;
                } else if (marchData.type == MarchData.MarchType.rally_attack) {
                    m_ProgressForeground.color = WatchtowerUtilities.RALLY_COLOR;
                }
            } else {
                m_ProgressForeground.color = WatchtowerUtilities.RALLY_COLOR;
            }
        } else {
            m_LeftTimeLabel.text = Utils.XLAT("watchtower_march_unlock_level3_requirement");
        }
    }

    void UpdateInfoBtn(int towerLevel) {
    }

    /// <summary>
    /// Sends the player's uid and city together with the entity's type, owner and id; rallies send
    /// the rally march-type name. Only a Hashtable reply opens WatchTowerDetailPopup, and the ret
    /// flag is not checked.
    /// </summary>
    public void OnInfoClick() {

        Hashtable postData = new Hashtable();
        postData[NetWorkConstDefine.city_id] = PlayerData.inst.cityId;
        postData[NetWorkConstDefine.uid] = PlayerData.inst.uid;

        if (m_Entity.m_Type == WatchType.March) {
            postData[NetWorkConstDefine.type] = marchData.type.ToString();
            postData[NetWorkConstDefine.opp_uid] = marchData.ownerUid;
            postData[NetWorkConstDefine.entity_id] = marchData.marchId;
        } else {
            postData[NetWorkConstDefine.type] = MarchData.MarchType.rally.ToString();
            postData[NetWorkConstDefine.opp_uid] = rallyData.ownerUid;
            postData[NetWorkConstDefine.entity_id] = rallyData.rallyId;
        }

        HubPort incoming_port_march_detail = MessageHub.inst.GetPortByAction("PVP:getIncomingMarchDetail");

        incoming_port_march_detail.SendRequest(postData, (bool ret, object data) => {
            Hashtable res = data as Hashtable;
            if (res == null) {
                return;
            }

            UIManager.inst.OpenPopup("WatchTowerDetailPopup", new WatchTowerDetailPopup.Parameter { hashtable = res, entity = entity });
        }, true);
    }

    /// <summary>
    /// Hides only this row's button and marks the entity in IgnorMap; the row stays in the list.
    /// </summary>
    public void OnIgnoreBtnClick() {
        ignoreBtn.gameObject.SetActive(false);
        WatchtowerUtilities.IgnorMap[entity] = true;
    }

    public void OnRepatriateBtnClick() {
        SendTroopHome(marchData.ownerUid);
    }

    /// <summary>
    /// A marching reinforce uses sendIncomingReinforceBack with the march id and its owner.
    /// Anything else uses sendEmbassyTroopsBack with the city id and marchUid. In both cases the
    /// request is sent only from the popup's right-button handler.
    /// </summary>
    public void SendTroopHome(long marchUid) {
        if(marchData!= null && marchData.state == MarchData.MarchState.marching && marchData.type == MarchData.MarchType.reinforce) {
            UIManager.inst.OpenPopup("DoubleButtonPopup",
            new DoubleButtonPopup.Parameter() {
                title = "Warning",
                description = "Are you sure you want send this troop back?",
                leftButtonClickEvent = null,
                rightButtonClickEvent = () => {
                    MessageHub.inst.GetPortByAction("PVP:sendIncomingReinforceBack").SendRequest(Utils.Hash(
                        "uid", PlayerData.inst.uid,
                        "march_id", marchData.marchId,
                        "back_uid", marchData.ownerUid),
                        null, true);
                }
            });
        } else {
            UIManager.inst.OpenPopup("DoubleButtonPopup",
            new DoubleButtonPopup.Parameter() {
                title = "Warning",
                description = "Are you sure you want send this troop back?",
                leftButtonClickEvent = null,
                rightButtonClickEvent = () => {
                    MessageHub.inst.GetPortByAction("City:sendEmbassyTroopsBack").SendRequest(Utils.Hash(
                        "uid", PlayerData.inst.uid,
                        "city_id", PlayerData.inst.cityId,
                        "back_uid", marchUid),
                        null, true);
                }
            });
        }
    }
}
