/*
 * Shows one march or PvP job as a row with a progress slider, a clock or location label, an icon
 * and up to three buttons. SetData stores the JobHandle, sets the description and runs OnUpdate
 * with the current server timestamp. Later OnUpdate calls recompute everything from the job's
 * event type. The button handlers read the job's Hashtable Data for "marchId", "marchData" or
 * "rally_id" to open popups, recall the march, or jump to a troop or tile. Every member assumes
 * SetData has already run.
 */
using System.Collections;
using UnityEngine;

public partial class TimerRenderer : MonoBehaviour
{
    /// <summary>
    /// Bit mask. OnGoto jumps to the troop when the march state shares any bit with it.
    /// </summary>
    private const DB.MarchData.MarchState GOTO_TROOPS_STATE = DB.MarchData.MarchState.gathered | DB.MarchData.MarchState.stayed;

    public UILabel m_Duration;
    public UILabel m_Description;
    public UISlider m_Progress;
    public UISprite m_Icon;
    public UIButton m_Return;
    public UIButton m_Speedup;
    public UIButton m_View;

    JobHandle m_Job;

    /// <summary>
    /// Resets the slider to 0 and runs one OnUpdate so the row is filled in immediately, not on the
    /// next tick.
    /// </summary>
    public void SetData(JobHandle job)
    {
        m_Job = job;
        m_Description.text = GetTimerDescription(m_Job);
        m_Progress.value = 0;
        OnUpdate(NetServerTime.inst.ServerTimestamp);
    }

    public JobHandle Job
    {
        get { return m_Job; }
    }

    /// <summary>
    /// Requires a "marchId" entry in the job data, which is parsed from its string form.
    /// </summary>
    public void OnSpeedup()
    {
        var jobData = m_Job.Data as Hashtable;
        var parameter = new MarchSpeedUpPopup.Parameter();
        var marchId = long.Parse(jobData["marchId"].ToString());
        parameter.marchData = DB.DBManager.inst.DB_March.Get(marchId);
        UI.UIManager.inst.OpenPopup("MarchSpeedUpPopup", parameter);
    }

    /// <summary>
    /// Closes the kingdom touch circle before recalling the march by the id parsed from "marchId".
    /// </summary>
    public void OnReturn()
    {
        UI.UIManager.inst.CloseKingdomTouchCircle();
        var jobData = m_Job.Data as Hashtable;
        var marchId = long.Parse(jobData["marchId"].ToString());
        GameEngine.Instance.marchSystem.Recall(marchId);
    }

    /// <summary>
    /// Subscribes before loading so OnLoadData receives the result. OnLoadData unsubscribes only
    /// after it finds a rally id.
    /// </summary>
    public void OnView()
    {
        PlayerData.inst.allianceWarManager.loadDatasCallback += OnLoadData;
        PlayerData.inst.allianceWarManager.LoadDatas();
    }

    /// <summary>
    /// Takes rallyId from marchData first, else from a "rally_id" entry, which must be a boxed long
    /// for the cast. Zero means no rally: no dialog opens and the handler stays subscribed.
    /// </summary>
    private void OnLoadData()
    {
        long rallyId = 0;
        Hashtable data = m_Job.Data as Hashtable;
        DB.MarchData marchdata = data["marchData"] as DB.MarchData;
        if (marchdata != null)
        {
            rallyId = marchdata.rallyId;
        }
        else if (data.ContainsKey("rally_id"))
        {
            rallyId = (long)data["rally_id"];
        }
        if (rallyId != 0)
        {
            UI.UIManager.inst.OpenDlg("Alliance/AllianceRallyDetialDlg",
                new AllianceRallyDetailPopUp.Parameter()
                {
                    rally_id = rallyId,
                }, true, true, true);

            PlayerData.inst.allianceWarManager.loadDatasCallback -= OnLoadData;
        }
    }

    /// <summary>
    /// Jumps to the troop by march id when the march is gathered or stayed, otherwise to the target
    /// tile by K, X and Y. Without marchData it does nothing.
    /// </summary>
    public void OnGoto()
    {
        var data = m_Job.Data as Hashtable;
        DB.MarchData marchData = data["marchData"] as DB.MarchData;
        if (marchData != null)
        {
            if ((marchData.state & GOTO_TROOPS_STATE) > 0)
            {
                LPTroop tileData = new LPTroop();
                tileData.marchId = marchData.marchId;
                LinkerHub.Instance.LHGotoTroop(tileData);
            }
            else
            {
                LPTile tileData = new LPTile();
                tileData.k = marchData.targetLocation.K;
                tileData.x = marchData.targetLocation.X;
                tileData.y = marchData.targetLocation.Y;
                LinkerHub.Instance.LHGotoTile(tileData);
            }
        }
    }

    public void OnUpdate(int serverTimeStamp)
    {
        // Encamping and wonder-holding keep refreshing even after the job reports finished. Any
        // other finished job pins the slider full, shows a zero clock and disables the buttons.
        if (!m_Job.IsFinished() ||
            m_Job.GetJobEvent() == JobEvent.JOB_PVP_ENCAMPING ||
            m_Job.GetJobEvent() == JobEvent.JOB_PVP_HODING_WONDER)
        {
            m_Progress.value = GetTimerProgress(m_Job);
            m_Duration.text = GetTimerClock(m_Job);

            string description = GetTimerDescription(m_Job);
            // An empty description or sprite name leaves the previous text or icon in place.
            if (!string.IsNullOrEmpty(description))
            {
                m_Description.text = description;
            }

            string spriteName = GetTimerSpriteName(m_Job);
            if (!string.IsNullOrEmpty(spriteName))
            {
                m_Icon.spriteName = spriteName;
            }

            Color newColor;
            if (GetTimerColor(m_Job, out newColor))
            {
                m_Progress.foregroundWidget.color = newColor;
            }

            UpdateButtons();
        }
        else
        {
            m_Progress.value = 1;
            m_Duration.text = Utils.FormatTime(0, false);
            DisableButtons();
        }
    }

    /// <summary>
    /// Shows the one button that fits the event. Rally attacks, including GVE ones, get View
    /// instead of Speedup. Events not listed, or marching and returning without marchData, leave
    /// the buttons as they were.
    /// </summary>
    private void UpdateButtons()
    {
        switch (m_Job.GetJobEvent())
        {
            case JobEvent.JOB_PVP_MARCHING:
            case JobEvent.JOB_PVP_RETURNING:

                var jobData = m_Job.Data as Hashtable;

                DB.MarchData marchData = jobData["marchData"] as DB.MarchData;

                if (marchData != null)
                {
                    switch (marchData.type)
                    {
                        case DB.MarchData.MarchType.rally_attack:
                        case DB.MarchData.MarchType.gve_rally_attack:  // For GVE rally attack
                            m_Return.gameObject.SetActive(false);
                            m_Speedup.gameObject.SetActive(false);
                            m_View.gameObject.SetActive(true);
                            m_View.isEnabled = true;
                            break;
                        default:
                            m_Return.gameObject.SetActive(false);
                            m_Speedup.gameObject.SetActive(true);
                            m_View.gameObject.SetActive(false);
                            m_Speedup.isEnabled = true;
                            break;
                    }
                }
                break;
            case JobEvent.JOB_PVP_GATHERING:
            case JobEvent.JOB_PVP_ENCAMPING:
            case JobEvent.JOB_PVP_HODING_WONDER:
            case JobEvent.JOB_PVP_DEFENDING_FORTRESS:
            case JobEvent.JOB_PVP_DEMOLISHING_FORTRESS:
                m_Return.gameObject.SetActive(true);
                m_Speedup.gameObject.SetActive(false);
                m_View.gameObject.SetActive(false);
                m_Return.isEnabled = true;
                break;
            case JobEvent.JOB_PVP_WAIT_RALLY:
                m_Return.gameObject.SetActive(false);
                m_Speedup.gameObject.SetActive(false);
                m_View.gameObject.SetActive(true);
                m_View.isEnabled = true;
                break;
            case JobEvent.JOB_PVP_REINFORCING:
                m_Return.gameObject.SetActive(true);
                m_Speedup.gameObject.SetActive(false);
                m_View.gameObject.SetActive(false);
                m_Return.isEnabled = true;
                break;
            case JobEvent.JOB_PVP_STAY:
                DisableButtons();
                break;
        }
    }

    /// <summary>
    /// Disables the buttons without hiding them.
    /// </summary>
    private void DisableButtons()
    {
        m_Return.isEnabled = false;
        m_Speedup.isEnabled = false;
        m_View.isEnabled = false;
    }

    /// <summary>
    /// Stationary events always report 0. Otherwise the result is elapsed/duration: duration 300
    /// and remain 60 give 240/300 = 0.8. A negative remain gives 1, and a zero duration with zero
    /// remain gives NaN.
    /// </summary>
    private static float GetTimerProgress(JobHandle job)
    {
        int duration = job.Duration();
        int remain = job.LeftTime();
        int remain_group = duration - remain;

        if (job.GetJobEvent() == JobEvent.JOB_PVP_ENCAMPING || job.GetJobEvent() == JobEvent.JOB_PVP_HODING_WONDER ||
            job.GetJobEvent() == JobEvent.JOB_PVP_REINFORCING ||
            job.GetJobEvent() == JobEvent.JOB_PVP_DEFENDING_FORTRESS ||
            job.GetJobEvent() == JobEvent.JOB_PVP_DEMOLISHING_FORTRESS)
        {
            return 0f;
        }

        return remain >= 0 ? (float)remain_group / (float)duration : 1.0f;
    }

    /// <summary>
    /// The job must pass its bool conversion, otherwise the result is empty. Marching text is built
    /// from the target's short location. A fortress job reads the fortress state and falls back to
    /// the garrisoned text when the data, the fortress or a known state is missing.
    /// </summary>
    private static string GetTimerDescription(JobHandle job)
    {
        if (job)
        {
            switch (job.GetJobEvent())
            {
                case JobEvent.JOB_PVP_MARCHING:
                    var jobData = job.Data as Hashtable;
                    DB.MarchData marchData = jobData["marchData"] as DB.MarchData;
                    // Marching jobs must carry "marchData", since it is dereferenced without a
                    // check.
                    return "To " + marchData.targetLocation.ToShortString();
                case JobEvent.JOB_PVP_RETURNING:
                    return Utils.XLAT("time_bar_uppercase_returning");
                case JobEvent.JOB_PVP_GATHERING:
                    return Utils.XLAT("time_bar_uppercase_gathering");
                case JobEvent.JOB_PVP_ENCAMPING:
                    return Utils.XLAT("time_bar_uppercase_encamping");
                case JobEvent.JOB_PVP_HODING_WONDER:
                    return Utils.XLAT("time_bar_uppercase_capturing");
                case JobEvent.JOB_PVP_WAIT_RALLY:
                    return Utils.XLAT("time_bar_uppercase_rally");
                case JobEvent.JOB_PVP_REINFORCING:
                    return Utils.XLAT("time_bar_uppercase_reinforcing");
                case JobEvent.JOB_PVP_DEFENDING_FORTRESS:
                    {
                        var data = job.Data as Hashtable;
                        if (data != null && data.ContainsKey("fortress"))
                        {
                            DB.AllianceFortressData fortress = data["fortress"] as DB.AllianceFortressData;
                            if (fortress != null)
                            {
                                switch (fortress.State)
                                {
                                    case "defending":
                                        return Utils.XLAT("time_bar_uppercase_garrisoned");
                                    case "building":
                                        return Utils.XLAT("time_bar_uppercase_building");
                                    case "repairing":
                                        return Utils.XLAT("time_bar_uppercase_repairing");
                                }
                            }
                        }
                    }
                    return Utils.XLAT("time_bar_uppercase_garrisoned");
                case JobEvent.JOB_PVP_DEMOLISHING_FORTRESS:
                    return Utils.XLAT("time_bar_uppercase_demolishing");
            }
        }

        return string.Empty;
    }

    private static string GetTimerSpriteName(JobHandle job)
    {
        switch (job.GetJobEvent())
        {
            case JobEvent.JOB_PVP_MARCHING:
                var jobData = job.Data as Hashtable;
                DB.MarchData marchData = jobData["marchData"] as DB.MarchData;
                // Trade and reinforce marches get their own icons. Any other march type uses the
                // marching icon.
                switch (marchData.type)
                {
                    case DB.MarchData.MarchType.trade:
                        return "icon_hud_trading";
                    case DB.MarchData.MarchType.reinforce:
                        return "icon_hud_reinforcing";
                    default:
                        return "icon_hud_marching";
                }
            case JobEvent.JOB_PVP_RETURNING:
                return "icon_hud_returning";
            case JobEvent.JOB_PVP_GATHERING:
                return "icon_hud_gathering";
            case JobEvent.JOB_PVP_ENCAMPING:
                return "icon_hud_encamping";
            case JobEvent.JOB_PVP_HODING_WONDER:
                return "icon_hud_mini_wonder";
            case JobEvent.JOB_PVP_WAIT_RALLY:
                return "icon_hud_rallying";
            case JobEvent.JOB_PVP_REINFORCING:
            case JobEvent.JOB_PVP_DEFENDING_FORTRESS:
            case JobEvent.JOB_PVP_DEMOLISHING_FORTRESS:
                return "icon_hud_reinforcing";
        }

        return string.Empty;
    }

    /// <summary>
    /// Stationary events show the target location instead of a countdown, so these jobs too must
    /// carry "marchData". All others show the formatted LeftTime.
    /// </summary>
    private static string GetTimerClock(JobHandle job)
    {
        if (job.GetJobEvent() == JobEvent.JOB_PVP_ENCAMPING ||
            job.GetJobEvent() == JobEvent.JOB_PVP_HODING_WONDER ||
            job.GetJobEvent() == JobEvent.JOB_PVP_REINFORCING ||
            job.GetJobEvent() == JobEvent.JOB_PVP_DEFENDING_FORTRESS ||
            job.GetJobEvent() == JobEvent.JOB_PVP_DEMOLISHING_FORTRESS)
        {
            var jobData = job.Data as Hashtable;
            DB.MarchData marchData = jobData["marchData"] as DB.MarchData;
            return marchData.targetLocation.ToShortString();
        }

        return Utils.FormatTime(job.LeftTime(), false);
    }
}
