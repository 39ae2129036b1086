/*
 * Renders one war log entry. The icon marks whether the alliance started the war, the background
 * and all text take the win or lose colors, and the names, results and elapsed time are filled
 * from the log. Elapsed time is the server timestamp minus the log's end time, which FormatTime
 * writes in its two largest units.
 */
using UnityEngine;
using I2.Loc;

public class AllianceWarLogSlot : MonoBehaviour
{
    [System.Serializable]
    public class Panel
    {
        public Color winColor;
        public Color loseColor;
        public Color winTextColor;
        public Color loseTextColor;

        public UISprite icon;
        public UISprite background;
        public UILabel allyResult;
        public UILabel allyName;
        public UILabel enemyResult;
        public UILabel enemyName;
        public UILabel time;
    }

    [SerializeField] Panel panel;

    //////////////////////////////////////////////
    /// Public Functions
    //////////////////////////////////////////////
    public void Setup(AllianceWarManager.LogData log)
    {
        // A null log leaves the slot showing its previous entry.
        if (log == null)
        {
            return;
        }

        if (log.isStarter)
        {
            panel.icon.spriteName = "icon_attack";
        }
        else
        {
            panel.icon.spriteName = "alliance_level_icon";
        }

        Color resultTextColor;
        if (log.isAllyWin)
        {
            panel.background.color = panel.winColor;
            resultTextColor = panel.winTextColor;
        }
        else
        {
            panel.background.color = panel.loseColor;
            resultTextColor = panel.loseTextColor;
        }
        // Every label uses the same text color, chosen by the ally's result.
        panel.allyResult.color = resultTextColor;
        panel.allyName.color = resultTextColor;
        panel.enemyResult.color = resultTextColor;
        panel.enemyName.color = resultTextColor;
        panel.time.color = resultTextColor;

        panel.allyResult.text = log.isAllyWin ? ScriptLocalization.Get("alliance_battles_uppercase_victory", false) : ScriptLocalization.Get("alliance_battles_uppercase_defeat", false);
        // A non-empty tag is shown in brackets before the name, as in "[TAG]Name"; an empty tag
        // shows the name alone.
        if (log.ally.allianceTag != string.Empty)
        {
            panel.allyName.text = string.Format("[{0}]{1}", log.ally.allianceTag, log.ally.name);
        }
        else
        {
            panel.allyName.text = log.ally.name;
        }
        // The enemy result is always the opposite of the ally result.
        panel.enemyResult.text = log.isAllyWin ? ScriptLocalization.Get("alliance_battles_uppercase_defeat", false) : ScriptLocalization.Get("alliance_battles_uppercase_victory", false);
        if (log.enemy.allianceTag != string.Empty)
        {
            panel.enemyName.text = string.Format("[{0}]{1}", log.enemy.allianceTag, log.enemy.name);
        }
        else
        {
            panel.enemyName.text = log.enemy.name;
        }
        panel.time.text = FormatTime(NetServerTime.inst.ServerTimestamp - log.endTime);
    }

    //////////////////////////////////////////////
    /// Private Functions
    //////////////////////////////////////////////
    private string FormatTime(int time)
    {
        // Picks units by size and truncates the rest: 45 gives "45sec", 3725 gives "1h 2min" and
        // 90061 gives "1d 1h", each followed by the localized id_ago text. Only that suffix is
        // localized; the unit abbreviations are fixed. Negative values fall into this seconds
        // branch.
        if (time < 60)
        {
            return string.Format("{0}sec {1}", time, ScriptLocalization.Get("id_ago", false));
        }
        if (time < 3600)
        {
            return string.Format("{0}min {1}sec {2}", time / 60, time % 60, ScriptLocalization.Get("id_ago", false));
        }
        if (time < 86400)
        {
            return string.Format("{0}h {1}min {2}", time / 3600, time % 3600 / 60, ScriptLocalization.Get("id_ago", false));
        }
        return string.Format("{0}d {1}h {2}", time / 86400, time % 86400 / 3600, ScriptLocalization.Get("id_ago", false));
    }

    //////////////////////////////////////////////
    /// Reset
    //////////////////////////////////////////////
    public void Reset()
    {
        // Binds each panel widget to the child object of the same role, found by name; the four
        // colors are not touched here and come from the inspector.
        GameObject go;

        go = transform.Find("Icon").gameObject;
        panel.icon = go.gameObject.GetComponent<UISprite>();
        go = transform.Find("BackgroundColor").gameObject;
        panel.background = go.gameObject.GetComponent<UISprite>();
        go = transform.Find("AllyResult").gameObject;
        panel.allyResult = go.gameObject.GetComponent<UILabel>();
        go = transform.Find("AllyName").gameObject;
        panel.allyName = go.gameObject.GetComponent<UILabel>();
        go = transform.Find("EnemyResult").gameObject;
        panel.enemyResult = go.gameObject.GetComponent<UILabel>();
        go = transform.Find("EnemyName").gameObject;
        panel.enemyName = go.gameObject.GetComponent<UILabel>();
        go = transform.Find("Time").gameObject;
        panel.time = go.gameObject.GetComponent<UILabel>();
    }
}
