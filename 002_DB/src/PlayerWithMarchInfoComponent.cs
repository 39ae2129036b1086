/*
 * Renders one watchtower list entry for an incoming march or rally. SetData must be given a
 * WatchEntity before Init, because Init and the per-second handler read the march or rally record
 * it loads. Init builds the icon labels: name, level, purpose, start and target coordinates, and
 * arrival text. It then subscribes to the Oscillator second tick, which updates the progress bar
 * and remaining time until Dispose unsubscribes. Anything beyond the unlock notice is shown only
 * at watchtower level 3 or higher. The goto handlers queue a world-map jump and close the open UI.
 */
using DB;
using UI;
using UnityEngine;

/*
 * @description 行军界面的item
  * */
public class PlayerWithMarchInfoComponent : ComponentRenderBase {

    public Icon icon;
    public UIButton actionBtn;
    public UIButton detailBtn;
    public UILabel m_LeftTimeLabel;
    public UISprite m_ProgressForeground;
    public UISlider m_ProgressBar;
    /// <summary>
    /// Overwritten by UpdateMarchType during Init before it is used as a label.
    /// </summary>
    public string purpose;
    public WatchEntity m_Entity;

    public MarchData marchData{
        get;
        protected set;
    }

    public RallyData rallyData {
        get;
        protected set;
    }

    /// <summary>
    /// Shown as the second icon label; it must be set before Init to appear.
    /// </summary>
    public string lv = string.Empty;

    private PlayerWithMarchInfoComponentData d;
    readonly Color32 COORDS_COLOR = new Color32(221, 164, 41, 255);

    public override void Init()
    {
        base.Init();
        d = data as PlayerWithMarchInfoComponentData;

        // A null acronym adds nothing, since concatenating null yields an empty string; acronym
        // "AB" with name "N" gives "(AB)N".
        var acronyms = d.acronym != null ? "(" + d.acronym + ")" : null;

        var playerName = acronyms + d.user_name;

        uint value = Utils.GetRGBFromColor32(COORDS_COLOR);
        // Wraps the hex form of the RGB value in brackets, making an NGUI color tag that "[-]"
        // closes.
        string colorCode = string.Format("[{0}]", value.ToString("X2"));

        int towerLevel = WatchtowerUtilities.GetWatchtowerLevel();

        string cord = string.Empty;
        if (!string.IsNullOrEmpty(d.x))
        {
            // Each of k, x and y is colored separately; there is no start coordinate text when x
            // is empty.
            cord = string.Format("K:{0}{1}{2} X:{3}{4}{5} Y:{6}{7}{8}", colorCode, d.k, "[-]", colorCode, d.x, "[-]", colorCode, d.y, "[-]");
        }
            
        string targetCord = string.Empty;
        if (!string.IsNullOrEmpty(d.end_x))
        {
            // The target uses the same k as the start.
            targetCord = Utils.XLAT("id_target") + string.Format("K:{0}{1}{2} X:{3}{4}{5} Y:{6}{7}{8}", colorCode, d.k, "[-]", colorCode, d.end_x, "[-]", colorCode, d.end_y, "[-]");
        }

        // Time left is end_time minus the server timestamp: end_time 1000 at timestamp 940 shows
        // 60 seconds. The check towerLevel > 2 is the same as level 3 or higher.
        var arriveTime = towerLevel > 2 ? Utils.XLAT("watchtower_march_arriving_in") + 
                                Utils.FormatTime(int.Parse(d.end_time) - NetServerTime.inst.ServerTimestamp, false) : Utils.XLAT("watchtower_march_unlock_level3_requirement");

        // Must run before the label array is built, because the array takes purpose's value at
        // that moment.
        UpdateMarchType(towerLevel);

        string path = "Texture/Hero/Portrait_Icon/player_portrait_icon_" + d.portrait;
        // A positive npc_uid replaces the portrait path and the name with the NPC's config values.
        if (d.npc_uid > 0)
        {
            var npc = ConfigManager.inst.DB_NPC.GetDataByUid(d.npc_uid);
            path = "Texture/Hero/Portrait_Icon/" + npc.iconPath;
            playerName = npc.LOC_Name;
        }
        icon.FeedData(new IconData(path,  new string[] {
                    playerName,
                    lv,
                    purpose,
                    cord,
                    targetCord,
                    arriveTime}));

        // Runs once now so the bar and timer are correct before the first tick.
        OnSecondHandler(NetServerTime.inst.ServerTimestamp);
        // Dispose must be called to remove this subscription.
        Oscillator.Instance.secondEvent += OnSecondHandler;
    }

    void OnSecondHandler(int timeStamp)
    {
        if (m_Entity.m_Type == WatchType.March)
        {
            int currentLevel = WatchtowerUtilities.GetWatchtowerLevel();
            if (currentLevel >= 3)
            {
                int startTime = marchData.startTime;
                int finishTime = marchData.endTime;

                // Fraction of the time span elapsed: start 100, end 200, now 150 gives 0.5, then
                // clamped to 0..1.
                float progressValue = (float)(timeStamp - startTime) / (float)(finishTime - startTime);

                m_ProgressBar .value =  Mathf.Clamp01(progressValue);

                int left = finishTime - timeStamp;
                string ariving = Utils.XLAT("watchtower_march_arriving_in");
                // A negative time left is shown as zero.
                m_LeftTimeLabel.text = ariving + Utils.FormatTime(left > 0 ? left : 0, false);
            }
            else
            {
                m_ProgressBar.value = 0f;
                m_LeftTimeLabel.text = Utils.XLAT("watchtower_march_unlock_level3_requirement");
            }
        }
        else
        {
            int currentLevel = WatchtowerUtilities.GetWatchtowerLevel();
            if (currentLevel >= 3)
            {
                // A rally's progress uses its waiting period rather than travel time.
                int startTime = rallyData.waitTimeDuration.startTime;
                int finishTime = rallyData.waitTimeDuration.endTime;

                float progressValue = (float)(timeStamp - startTime) / (float)(finishTime - startTime);

                m_ProgressBar .value  = Mathf.Clamp01(progressValue);

                int left = finishTime - timeStamp;
                string ariving = Utils.XLAT("watchtower_march_rallying_time_remaining");
                m_LeftTimeLabel.text = ariving + Utils.FormatTime(left > 0 ? left : 0, false);
            }
            else
            {
                m_ProgressBar.value = 0f;
                m_LeftTimeLabel.text = Utils.XLAT("watchtower_march_unlock_level3_requirement");
            }
        }
    }

    public override void Dispose()
    {
        base.Dispose();
        Oscillator.Instance.secondEvent -= OnSecondHandler;
        icon.Dispose();
    }

    public void OnGotoTargetClick()
    {
        // Without a target coordinate, nothing happens.
        if (string.IsNullOrEmpty(d.end_x))
        {
            //开发阶段为防止策划拍脑袋 暂时不做行军部队到达目的地后不更新行军目的城池信息 暂时屏蔽去目标按钮响应(策划不给我更改的权利)
            //举例：轻壳攻击底城池后 会理所当然的认为自己占有行军目的城池 但没有拥有城池权利 行军结束后 属主同玩家相同故无竞争权 且无行军权
            return;
        }

        PVPMap.PendingGotoRequest = new Coordinate(int.Parse(d.k), int.Parse(d.end_x), int.Parse(d.end_y));
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
        {
            CitadelSystem.inst.OnLoadWorldMap();
        }
        UIManager.inst.CloseAllPopup();
        UIManager.inst.CloseDlg();
    }

    public void OnGotoOwnerClick()
    {
        // Without a start coordinate, nothing happens.
        if(string.IsNullOrEmpty(d.x)){
            return;
        }
        PVPMap.PendingGotoRequest = new Coordinate(int.Parse(d.k), int.Parse(d.x), int.Parse(d.y));
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
        {
            CitadelSystem.inst.OnLoadWorldMap();
        }
        UIManager.inst.CloseAllPopup();
        UIManager.inst.CloseDlg();
    }

    public void SetData(WatchEntity entity)
    {
        m_Entity = entity;
        if (m_Entity.m_Type == WatchType.March)
        {
            // m_Id is the key into the march table or the rally table, depending on the entity
            // type.
            marchData = DBManager.inst.DB_March.Get(entity.m_Id);
        }
        else {
            rallyData = DBManager.inst.DB_Rally.Get(entity.m_Id);
        }

        var towerLevel = WatchtowerUtilities.GetWatchtowerLevel();
        UpdateProgressBar(towerLevel);
    }

    void UpdateProgressBar(int towerLevel)
    {
        // Below level 3 the bar color is left unchanged and only the unlock notice is set.
        if (towerLevel >= 3)
        {
            if (m_Entity.m_Type == WatchType.March)
            {
                // The first match wins: trade, reinforce and scout keep their colors even if
                // isNormalAttack is also true. Types that match no branch leave the color
                // unchanged.
                if(marchData.type == DB.MarchData.MarchType.trade)
                {
                    m_ProgressForeground.color = WatchtowerUtilities.TRADE_COLOR;
                }
                else if (marchData.type == DB.MarchData.MarchType.reinforce)
                {
                    m_ProgressForeground.color = WatchtowerUtilities.REINFORCE_COLOR;
                }
                else if (marchData.type == DB.MarchData.MarchType.scout)
                {
                    m_ProgressForeground.color = WatchtowerUtilities.SCOUT_COLOR;
                }
                else if (marchData.isNormalAttack)
                {
                    m_ProgressForeground.color = WatchtowerUtilities.ATTACK_COLOR;
                }
                else if (marchData.type == DB.MarchData.MarchType.rally_attack)
                {
                    m_ProgressForeground.color = WatchtowerUtilities.RALLY_COLOR;
                }
                else if (marchData.type == DB.MarchData.MarchType.fortress_reinforce)
                {
                    m_ProgressForeground.color = WatchtowerUtilities.REINFORCE_COLOR;
                }
            }
            else
            {
                m_ProgressForeground.color = WatchtowerUtilities.RALLY_COLOR;
            }
        }
        else
        {
            m_LeftTimeLabel.text = Utils.XLAT("watchtower_march_unlock_level3_requirement");
        }
    }

    void UpdateMarchType(int towerLevel)
    {
        // A negative level gives the literal "Activity", which is not localized.
        if (towerLevel < 0)
        {
            purpose = "Activity";
        }
        else
        {
            if (m_Entity.m_Type == WatchType.March)
            {
                if (marchData.type == DB.MarchData.MarchType.trade)
                {
                    //watchtower_march_trade
                    purpose = Utils.XLAT("watchtower_march_trade");

                }
                else if (marchData.type == DB.MarchData.MarchType.reinforce)
                {
                    purpose = Utils.XLAT("watchtower_march_reinforce");
                }
                else if (marchData.type == DB.MarchData.MarchType.fortress_reinforce)
                {
                    purpose = Utils.XLAT("watchtower_march_reinforce");
                }
                else if (marchData.type == DB.MarchData.MarchType.scout)
                {
                    purpose = Utils.XLAT("watchtower_march_scout");
                }
                else if (marchData.isNormalAttack)
                {
                    purpose = Utils.XLAT("watchtower_march_attack");
                }
                else if (marchData.type == DB.MarchData.MarchType.rally_attack)
                {
                    // A literal, not localized; fortress_attack uses the attack text, and any
                    // other type falls back to the rallying text.
                    purpose = "War Rally";
                }
                else if (marchData.type == DB.MarchData.MarchType.fortress_attack)
                {
                    purpose = Utils.XLAT("watchtower_march_attack");
                }
                else
                {
                    purpose = Utils.XLAT("watchtower_march_rallying");
                }
            }
            else
            {
                purpose = Utils.XLAT("watchtower_march_rallying");
            }
        }
    }
}

public class PlayerWithMarchInfoComponentData : IComponentData
{
    public string user_name;
    public string portrait;
    public string acronym;

    public string k;//世界坐标 k
    public string x;//世界坐标 x
    public string y;//世界坐标 y
    public string end_x;//世界坐标 x
    public string end_y;//世界坐标 y
    public string end_time;
    /// <summary>
    /// A value above zero marks an NPC, whose config replaces the portrait and name.
    /// </summary>
    public int npc_uid;
}
