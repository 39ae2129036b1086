/*
 * Opens a fallen knight battle report mail and lays out both sides. OnShow turns the popup's
 * hashtable parameter into JSON and reads it back as a FallenKnightReport, then Init fills the
 * header, the defender card, the knight card and one copied row per defending troop.
 * FallenKnightReportContent holds the decoded report and the helpers that total troop figures over
 * a list of TroopDetail. Copied rows are kept in pool, and OnHide's Reset destroys them and shows
 * the row template again, so the next Init starts from a single template.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;
using DB;
using I2.Loc;

public class FallenKnightReport
{
    public FallenKnightReportContent data;
}

public class FallenKnightReportContent
{
    public string k;
    public string x;
    public string y;
    public bool is_attacker;
    public string winner_uid;

    public KnightData attacker;

    public TroopLeader defender;
    public List<TroopDetail> defender_troop_detail;

    public Dictionary<string, long> npc_score;
    public Dictionary<string, string> kill_rate;

    public bool IsWinner()
    {
        // The report counts as won when the winner's uid equals the defender's uid.
        if (winner_uid == defender.uid)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Adds one entry per TroopDetail, keyed by its name. A null list adds nothing, and two details
    /// with the same name make Dictionary.Add throw.
    /// </summary>
    public void SummarizeAllTroopDetail(List<TroopDetail> tds, ref Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>> allmytroopdetail)
    {
        if (null == tds)
            return;

        foreach (TroopDetail td in tds)
        {
            Dictionary<string, List<SoldierInfo.Data>> mytroopdetail = new Dictionary<string, List<SoldierInfo.Data>>();
            td.SummarizeTroopDetail(ref mytroopdetail);

            allmytroopdetail.Add(td.name, mytroopdetail);
        }
    }

    public long CalculateAllTroop(List<TroopDetail> tds)
    {
        long number = 0;
        foreach (TroopDetail td in tds)
        {
            number += td.CalculateTroop();
        }
        return number;
    }

    public long CalculateAllTroopSurvive(List<TroopDetail> tds)
    {
        long number = 0;
        foreach (TroopDetail td in tds)
        {
            number += td.CalculateTroopSurvived();
        }
        return number;
    }

    public long CalculateAllTroopWound(List<TroopDetail> tds)
    {
        long number = 0;
        foreach (TroopDetail td in tds)
        {
            number += td.CalculateTroopWounded();
        }
        return number;
    }

    /// <summary>
    /// Lost and wounded troops are added together for each detail, so 10 lost and 5 wounded give
    /// 15.
    /// </summary>
    public long CalculateAllTroopNotGood(List<TroopDetail> tds)
    {
        long number = 0;
        foreach (TroopDetail td in tds)
        {
            number += td.CalculateTroopLost();
            number += td.CalculateTroopWounded();
        }
        return number;
    }

    public long CalculateAllTroopLost(List<TroopDetail> tds)
    {
        long number = 0;
        foreach (TroopDetail td in tds)
        {
            number += td.CalculateTroopLost();
        }
        return number;
    }

    public long CalculateAllTroopKill(List<TroopDetail> tds)
    {
        long number = 0;
        foreach (TroopDetail td in tds)
        {
            number += td.CalculateTroopKill();
        }
        return number;
    }

    public long CalculateAllPowerLost(List<TroopDetail> tds)
    {
        long number = 0;
        foreach (TroopDetail td in tds)
        {
            number += td.CalculatePowerLost();
        }
        return number;
    }
}

public class KnightData
{
    public string k;
    public string x;
    public string y;
    public long uid;
    public int start_total_troops;
    public int end_total_troops;
}

public class FallenKnightReportPopup : BaseReportPopup
{
    /// <summary>
    /// Decoded report content, set in OnShow before Init reads it.
    /// </summary>
    FallenKnightReportContent wrc;

    // List
    public UIScrollView sv;

    // content
    public Icon defenderInfo;
    public Icon knightInfo;
    public Icon defenderDetail;
    public UILabel content;

    /// <summary>
    /// Row objects copied from the defenderDetail template; Reset destroys them.
    /// </summary>
    private List<GameObject> pool = new List<GameObject>();

    public float gapX = 100;

    void Init()
    {
        BuilderFactory.Instance.HandyBuild(this.headerTexture, "Texture/GUI_Textures/mail_report_winner", null, true);

        time.text = Utils.FormatTimeForMail(mailtime);
        content.text = maildata.GetBodyString();

        // player info
        string portrait = "Texture/Hero/Portrait_Icon/player_portrait_icon_" + wrc.defender.portrait;
        // With no acronym the prefix is null, and adding null to a string gives just the name.
        string name = wrc.defender.acronym != null ? "(" + wrc.defender.acronym + ")" : null;
        name = name + wrc.defender.name;

        string coor = " X: " + wrc.defender.x + " Y: " + wrc.defender.y;

        defenderInfo.SetData(portrait, name, coor);

        // show knight side data
        UserData userData = DBManager.inst.DB_User.Get(wrc.attacker.uid);
        // The knight card is filled only when the attacker's uid is found among the known users;
        // otherwise it keeps whatever it showed before.
        if (userData != null)
        {
            string knightPortraitIconPath = userData.PortraitIconPath;
            string knightUserName = ScriptLocalization.Get(userData.userName, false);

            string knightCoor = " X: " + wrc.attacker.x + " Y: " + wrc.attacker.y;

            int initTroop = wrc.attacker.start_total_troops;
            int cutTroop = wrc.attacker.start_total_troops - wrc.attacker.end_total_troops;
            // Loss percent is truncated, not rounded: starting with 1000 troops and ending with
            // 750 gives cutTroop 250 and 250/1000*100 = 25, shown as "25%".
            int knightLossRate = (int)(((float)cutTroop / (float)initTroop) * 100);

            knightInfo.SetData(knightPortraitIconPath, knightUserName, knightCoor, initTroop.ToString(), cutTroop.ToString(), knightLossRate + "%");
        }

        // defender defence troop
        float py = defenderDetail.transform.localPosition.y;
        // Row step is the template's widget height plus 2, so a template at y 0 that is 60 tall
        // puts rows at 0, -62, -124 and so on.
        float height = NGUIMath.CalculateRelativeWidgetBounds(defenderDetail.transform).size.y + 2f;

        // construct and order the side by the sequence as list
        foreach (TroopDetail td in wrc.defender_troop_detail)
        {
            string portraitt = "Texture/Hero/Portrait_Icon/player_portrait_icon_" + td.portrait;
            string member = td.acronym != null ? "(" + td.acronym + ")" : null;

            string username = member + td.name;
            long lostTroopt = td.CalculateTroopLost();
            string killRate = string.Empty;
            // TryGetValue leaves killRate null and kill 0 when a uid is missing, so that row shows
            // "%" and 0.
            wrc.kill_rate.TryGetValue(td.uid, out killRate);
            long kill = 0;
            wrc.npc_score.TryGetValue(td.uid, out kill);
            // Each copy shares the template's parent so that it scrolls with the list.
            GameObject obj = Utils.DuplicateGOB(defenderDetail.gameObject, defenderDetail.transform.parent);
            pool.Add(obj);
            Icon ioc = obj.GetComponent<Icon>();

            ioc.SetData(portraitt, username, kill.ToString(), td.CalculatePowerLost().ToString(), lostTroopt.ToString(), td.CalculateTroopWounded().ToString(), killRate + "%");

            Vector3 v3 = obj.transform.localPosition;
            v3.y = py;
            obj.transform.localPosition = v3;

            py -= height;
        }

        ArrangeLayout();

        // The template is hidden once the copies exist, so only the real rows show.
        HideTemplate(true);
    }

    private void ArrangeLayout()
    {
        sv.UpdatePosition();
    }

    private void Reset()
    {
        sv.ResetPosition();

        // Switching off physics on the scroll view's Rigidbody, if it has one, keeps it from
        // moving under gravity.
        Rigidbody rb = sv.transform.GetComponent<Rigidbody>();
        if (null != rb)
        {
            rb.isKinematic = true;
            rb.useGravity = false;
        }

        // The template is made active again so the next Init can measure and copy it.
        HideTemplate(false);

        foreach (var item in pool)
        {
            // Copies are detached before being destroyed through PrefabManager, and the list is
            // emptied so that a second Reset does not touch them again.
            item.transform.parent = null;
            PrefabManager.Instance.Destroy(item, true);
        }
        pool.Clear();
    }

    private void HideTemplate(bool hide)
    {
        defenderDetail.gameObject.SetActive(!hide);
    }

    public void GotoMycity()
    {
        // The k, x and y strings are parsed as ints, and int.Parse throws if any of them is not
        // numeric.
        GoToTargetPlace(int.Parse(wrc.defender.k), int.Parse(wrc.defender.x), int.Parse(wrc.defender.y));
    }

    public void GotoEnemycity()
    {
        GoToTargetPlace(int.Parse(wrc.attacker.k), int.Parse(wrc.attacker.x), int.Parse(wrc.attacker.y));
    }

    public override void OnShow(UIControler.UIParameter orgParam = null)
    {
        base.OnShow(orgParam);

        string json = Utils.Object2Json(param.hashtable);
        // Converting through JSON lets JsonFx fill the typed report classes from the untyped
        // hashtable.
        FallenKnightReport wr = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<FallenKnightReport>(json);
        wrc = wr.data;
        Init();
    }

    public override void OnHide(UIControler.UIParameter orgParam = null)
    {
        base.OnHide(orgParam);

        Reset();
    }
}
