/*
 * Shows the report of an attack on a world-encounter monster. OnShow turns the popup's hashtable
 * parameter into a WarReport and stores its data. Init then sets the winner or loser header, the
 * time and the overview figures. On a win it also lays out reward icons, and on a loss it shows a
 * loss tip. Reward icons are spawned from the reward template through PrefabManager into pool, and
 * OnHide calls Reset to return them and re-enable the template.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

public class MonsterReportPopup : BaseReportPopup {

    /// <summary>
    /// Set in OnShow; Init, SummarizeRewards and GotoMonster all read it, so they rely on OnShow
    /// having run first.
    /// </summary>
    WarReportContent wrc;

    public UIScrollView sv;

    public UILabel winLbl;
    public UILabel lossLbl;

    public MonsterOverview monsteroverview;

    public GameObject resultGroup;
    public GameObject rewardGroup;
    public Icon reward;
    public UILabel losstip;
    public UISprite bg;
    public GameObject itemgroup;

    /// <summary>
    /// Spacing between reward icons, passed to Utils.ArrangePositionMode1.
    /// </summary>
    public float gapX = 400f;
    public float gapY = -200f;

    /// <summary>
    /// Holds every spawned reward icon so Reset can return them.
    /// </summary>
    List<GameObject> pool = new List<GameObject>();

    void Init() {
        bool winb = wrc.IsWinner();
        if (winb) {
            BuilderFactory.Instance.HandyBuild(headerTexture, "Texture/GUI_Textures/mail_report_winner", null);
        } else {
            BuilderFactory.Instance.HandyBuild(headerTexture, "Texture/GUI_Textures/mail_report_loser", null);
        }

        time.text = Utils.FormatTimeForMail(mailtime);

        // The defender uid is parsed as a long to look up the encounter config; a non-numeric uid
        // makes long.Parse throw FormatException.
        WorldEncounterData eos = ConfigManager.inst.DB_WorldEncount.GetData(long.Parse(wrc.defender.uid));
        string name = I2.Loc.ScriptLocalization.Get("id_lv", false) + eos.level + " " + eos.Name;

        MonsterOverview.Data data1 = new MonsterOverview.Data();
        data1.name = name;
        data1.icon = eos.MonsterImage;
        data1.k = wrc.defender.k;
        data1.x = wrc.defender.x;
        data1.y = wrc.defender.y;
        // All four figures are taken from the attacker's troop detail.
        data1.powerlost = wrc.CalculateAllPowerLost(wrc.attacker_troop_detail);
        data1.totalTroop = wrc.CalculateAllTroop(wrc.attacker_troop_detail);
        data1.wounded = wrc.CalculateAllTroopWound(wrc.attacker_troop_detail);
        data1.survived = wrc.CalculateAllTroopSurvive(wrc.attacker_troop_detail);
        data1.dsht = wrc.attacker.dragon;

        monsteroverview.SeedData(data1);
        if (winb) {
            rewardGroup.SetActive(true);
            losstip.gameObject.SetActive(false);
            SummarizeRewards();
        } else {
            rewardGroup.SetActive(false);
            losstip.gameObject.SetActive(true);
        }        
        // The template is hidden after any clones are spawned, so only the clones stay visible.
        HideTemplate(true);
    }

    void SummarizeRewards() {
        List<IconData> list = new List<IconData>();
        if (null != wrc.dragon_attr) {
            // Entries whose value equals "0" are left out of the reward list.
            if ("0" != wrc.dragon_attr.lord_exp) {
                IconData data = new IconData("Texture/ItemIcons/player_profile_xp", new string[] { I2.Loc.ScriptLocalization.Get("id_lord_xp", false), "+" + wrc.dragon_attr.lord_exp });
                list.Add(data);
            }
            if ("0" != wrc.dragon_attr.dragon_exp) {
                IconData data = new IconData("Texture/ItemIcons/item_dragon_exp", new string[] { I2.Loc.ScriptLocalization.Get("id_dragon_xp", false), "+" + wrc.dragon_attr.dragon_exp });
                list.Add(data);
            }

            if ("0" != wrc.dragon_attr.dark) {
                IconData data = new IconData("Texture/Dragon/icon_dragon_power_dark", new string[] { I2.Loc.ScriptLocalization.Get("id_assault_power", false), "+" + wrc.dragon_attr.dark });
                list.Add(data);
            }
        }

        if (null != wrc.attacker.rewards) {
            foreach (var v in wrc.attacker.rewards) {
                // Reward keys are item ids held as strings and parsed with int.Parse.
                ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(int.Parse(v.Key));
                string icon = info.ImagePath;
                string name = I2.Loc.ScriptLocalization.Get(info.Loc_Name_Id, false);
                IconData data = new IconData(icon, new string[] { info.LocName, "X" + v.Value });
                list.Add(data);
            }
        }
        // With nothing to show, the method returns before registering the template or resizing bg.
        if (list.Count == 0) {
            return;
        }

        // must register to let PrefabManager manage the rotation of the object
        PrefabManager.Instance.RegisterCacheInfo(reward.gameObject);

        List<Vector3> lp = new List<Vector3>(list.Count);
        // Fills lp with one position per reward, starting from the template's local position; the
        // loop below pairs lp[i] with list[i].
        Utils.ArrangePositionMode1(reward.transform.localPosition, list.Count, gapX, gapY, ref lp);
        for (int i = 0; i < lp.Count; i++) {
            GameObject go = PrefabManager.Instance.Spawn(reward.gameObject, reward.transform.parent);
            pool.Add(go);
            go.transform.localPosition = lp[i];
            Icon icon = go.GetComponent<Icon>();
            icon.FeedData(list[i]);

        }
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(itemgroup.transform);
        // The background is sized to the item group's bounds plus 30 units of padding; for
        // example, bounds 170 high give a height of 200.
        bg.height = (int)b.size.y + 30;
    }

    /// <summary>
    /// Undoes Init for the next showing: it rewinds the scroll view, stops physics on its
    /// rigidbody, re-enables the template and returns every spawned icon.
    /// </summary>
    void Reset() {
        sv.ResetPosition();
        Rigidbody rb = sv.transform.GetComponent<Rigidbody>();
        if (null != rb) {
            rb.isKinematic = true;
            rb.useGravity = false;
        }
        HideTemplate(false);
        foreach (var v in pool) {
            // Each icon is detached from the popup before it is handed back to PrefabManager.
            v.transform.parent = null;
            PrefabManager.Instance.Destroy(v, true);
        }
        pool.Clear();
    }

    void HideTemplate(bool hide) {
        reward.gameObject.SetActive(!hide);
    }

    public void GotoMonster() {
        // The defender's k, x and y strings are parsed to ints to jump to the monster on the map.
        GoToTargetPlace(int.Parse(wrc.defender.k), int.Parse(wrc.defender.x), int.Parse(wrc.defender.y));
    }

    public override void OnShow(UIControler.UIParameter orgParam) {
        base.OnShow(orgParam);
        // The hashtable is serialized to JSON and read back as a typed WarReport.
        string h = Utils.Object2Json(param.hashtable);
        WarReport report = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<WarReport>(h);
        wrc = report.data;
        Init();
    }

    public override void OnHide(UIControler.UIParameter orgParam) {
        base.OnHide(orgParam);
        Reset();
    }
}
