/*
 * Fills one help-request row with the requester's name and portrait, a line describing the job
 * being helped, and a helped/maximum counter with a matching progress bar. The job line is chosen
 * by the event_type in the request's trace table and formatted with a localized template.
 * Depending on the job, that template is filled from building, research or equipment config,
 * looked up by the ids stored in the same table.
 */
using System.Collections;
using I2.Loc;
using UnityEngine;

public class AllianceHelpRequestItem : MonoBehaviour
{
    public UITexture m_RankIcon;
    public UILabel m_PlayerName;
    public UILabel m_TaskLabel;
    public UILabel m_HelpCountLabel;
    public UIProgressBar m_ProgressBar;

    /// <summary>
    /// The request last shown; GetTaskString reads its identifier when logging a missing event
    /// type, so SetDetails stores it before that call.
    /// </summary>
    private DB.AllianceHelpData m_AllianceHelpData;

    public void SetDetails(DB.AllianceHelpData help)
    {
        m_AllianceHelpData = help;

        if (m_AllianceHelpData == null)
            return;

        // A missing user leaves the name blank and the portrait unchanged, but the task line and
        // counter are still filled.
        DB.UserData user = DB.DBManager.inst.DB_User.Get(help.identifier.uid);
        if (user != null)
        {
            m_PlayerName.text = user.userName;

            BuilderFactory.Instance.HandyBuild(m_RankIcon, user.PortraitIconPath, null, true);
        }
        else
        {
            D.error("[AllianceHelpRequestItem]SetDetails: Bad user data!");
            m_PlayerName.text = string.Empty;
        }

        m_TaskLabel.text = GetTaskString(help.trace);

        int helped = help.GetLogCount();
        // The maximum is helps given plus helps still available: 2 given with 3 available shows
        // "2/5" and a bar at 0.4.
        int max = help.helpAvailable + helped;
        m_HelpCountLabel.text = string.Format("{0}/{1}", helped, max);
        m_ProgressBar.value = (float)helped / max;
    }

    string GetTaskString(Hashtable ht)
    {
        if (ht == null || !ht.ContainsKey("event_type"))
        {
            Debug.LogError(string.Format("[AllianceHelpRequestItem]GetTaskString: missing event_type! <{0}>", m_AllianceHelpData.identifier.ToString()));
            return string.Empty;
        }

        int eventType = 0;
        // TryParse leaves eventType at 0 when the stored value is not a number.
        int.TryParse(ht["event_type"].ToString(), out eventType);
        switch ((JobEvent)eventType)
        {
            case JobEvent.JOB_BUILDING_CONSTRUCTION:
                {
                    int internalID = 0;
                    int.TryParse(ht["building_internal_id"].ToString(), out internalID);

                    BuildingInfo info = ConfigManager.inst.DB_Building.GetData(internalID);
                    // Construction shows the level being built, one above the level in the
                    // building config for that id.
                    return string.Format(ScriptLocalization.Get("alliance_help_uppercase_build_description", false), info.Building_Lvl + 1, ScriptLocalization.Get(info.Building_LOC_ID, false));
                }
            case JobEvent.JOB_BUILDING_DECONSTRUCTION:
                {
                    int internalID = 0;
                    int.TryParse(ht["building_internal_id"].ToString(), out internalID);

                    BuildingInfo info = ConfigManager.inst.DB_Building.GetData(internalID);
                    // Demolition shows the config level unchanged.
                    return string.Format(ScriptLocalization.Get("alliance_help_uppercase_demolish_description", false), info.Building_Lvl, ScriptLocalization.Get(info.Building_LOC_ID, false));
                }
            case JobEvent.JOB_RESEARCH:
                {
                    int techID = 0;
                    int.TryParse(ht["research_id"].ToString(), out techID);
                    // Research looks up the tech level by id directly through ResearchManager's
                    // TechLevels indexer.
                    TechLevel info = ResearchManager.inst.TechLevels[techID];
                    return string.Format(ScriptLocalization.Get("alliance_help_uppercase_research_description", false), info.Level, ScriptLocalization.Get(info.Name, false));
                }
            case JobEvent.JOB_HEALING_TROOPS:
                {
                    // Healing needs no ids, so the template gets no arguments.
                    return ScriptLocalization.Get("alliance_help_uppercase_heal_description", false);
                }
            case JobEvent.JOB_FORGE:
                {
                    // Forging parses equip_id with int.Parse rather than TryParse and shows only
                    // the equipment's localized name.
                    int equipID = int.Parse(ht["equip_id"].ToString());
                    ConfigEquipmentMainInfo info = ConfigManager.inst.DB_EquipmentMain.GetData(equipID);
                    return string.Format(ScriptLocalization.Get("alliance_help_uppercase_forge_description", false), info.LocName);
                }
            default:
                // Any other job type gives an empty line with no log.
                return string.Empty;
        }
    }
}
