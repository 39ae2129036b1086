/*
 * Builds a scrolling report inside a popup from a nested Hashtable passed in as a Parameter.
 * OnShow stores the parameter and its entity, then UpdateUI calls the Draw methods in a fixed
 * order. Each Draw method returns early when its key is missing. Otherwise it adds a container
 * prefab under contentTable, puts a localized subtitle and child prefabs into it, and feeds the
 * matching sub-Hashtables to components on those children. Sections therefore appear in call
 * order, and contentTable.Reposition lays them out once all of them exist.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UI;


public class WatchTowerDetailPopup : Popup
{
    /// <summary>
    /// Callers must pass this type: OnShow casts the incoming parameter to it with "as" and reads
    /// param.entity straight away, so any other type leaves param null.
    /// </summary>
    public class Parameter : Popup.PopupParameter
    {
        public Hashtable hashtable;
        public WatchEntity entity;
    }


    protected Parameter param = null;
    protected WatchEntity entity;

    public UITable contentTable;
    public GameObject container;
    public GameObject subTitle;
    public GameObject marchInfo;
    public GameObject dragon;
    public GameObject resource;
    public GameObject troopCount;
    public GameObject tier;
    public GameObject reinforceTroop;
    public GameObject research;
    public GameObject talent;
    public GameObject oneLabel;

    private PlayerWithMarchInfoComponentData linker0 = new PlayerWithMarchInfoComponentData();
    private DragonWithSkillComponentData linker1 = new DragonWithSkillComponentData();
    private ResourceWithUnCollectComponentData linker2 = new ResourceWithUnCollectComponentData();

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        linker0.x = "1";
        linker1.level = "1";
        linker2.collect = new Dictionary<string, string>();
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        param = orgParam as Parameter;
        entity = param.entity;
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    public void OnCloseBtnClick() {
        UIManager.inst.ClosePopup(ID, null);
    }

    /// <summary>
    /// Reposition comes last so the table lays out every section the Draw calls have added;
    /// sections that are skipped add nothing.
    /// </summary>
    void UpdateUI()
    {
        DrawEnemyOverView();
        DrawDragon();
        DrawResource();
        DrawTroops();
        DrawResearch();
        DrawTalent();
        DrawFailure();

        contentTable.Reposition();
    }

    private void DrawEnemyOverView()
    {
        // Once "default" is present, "purpose" is read without a check, so the data must carry
        // both keys together.
        if (!param.hashtable.ContainsKey("default"))
            return;
        GameObject cc = NGUITools.AddChild(contentTable.gameObject, container);
        AddSubtitle("id_uppercase_player_info", cc);
        GameObject m = NGUITools.AddChild(cc, this.marchInfo);

        PlayerWithMarchInfoComponent aa = m.GetComponent<PlayerWithMarchInfoComponent>();
        aa.purpose = param.hashtable["purpose"].ToString();
        if (param.hashtable.ContainsKey("lord"))
        {
            // The level comes from the "lord" sub-table and is shown with a prefix, for example a
            // level of 12 gives "Lv.12".
            aa.lv = "Lv." + (param.hashtable["lord"] as Hashtable)["level"].ToString();
        }

        aa.SetData(entity);
        aa.FeedData<PlayerWithMarchInfoComponentData>(param.hashtable["default"] as Hashtable);

        // Each section calls ResetPosition on its container only after all of its children are
        // added, so it acts on the finished section.
        cc.GetComponent<TableContainer>().ResetPosition();
    }
    private void DrawDragon()
    {
        if (!param.hashtable.ContainsKey("dragon"))
            return;
        GameObject cc = NGUITools.AddChild(contentTable.gameObject, container);
        AddSubtitle("id_uppercase_dragon", cc);
        GameObject m = NGUITools.AddChild(cc, dragon);
        // The component sits on a child found by the exact name "enmeyDragon", so the dragon
        // prefab's child must keep that spelling.
        var aa = m.transform.Find("enmeyDragon").GetComponent<DragonWithSkillComponent>();
        aa.FeedData<DragonWithSkillComponentData>(param.hashtable["dragon"] as Hashtable);
        cc.GetComponent<TableContainer>().ResetPosition();

    }
    private void DrawResource()
    {
        if (!param.hashtable.ContainsKey("resource"))
            return;
        GameObject cc = NGUITools.AddChild(contentTable.gameObject, container);
        AddSubtitle(Utils.XLAT("id_uppercase_resources"), cc);
        GameObject m = NGUITools.AddChild(cc, resource);
        var aa = m.GetComponentInChildren<ResourceWithUnCollectComponent>();
        aa.FeedData<ResourceWithUnCollectComponentData>(param.hashtable["resource"] as Hashtable);
        cc.GetComponent<TableContainer>().ResetPosition();
    }

    private void DrawTroops()
    {
        if (!param.hashtable.ContainsKey("troops"))
            return;
        // The same "troops" table goes to four sections, added in this order: defending,
        // reinforcing, traps, marching.
        DrawDefendingTroop(param.hashtable["troops"] as Hashtable);
        DrawReinforceTroop(param.hashtable["troops"] as Hashtable);
        DrawTrap(param.hashtable["troops"] as Hashtable);
        DrawMarchingTroop(param.hashtable["troops"] as Hashtable);

    }

    private void DrawDefendingTroop(Hashtable data)
    {
        if (!data.ContainsKey("defending_troops"))
            return ;
        Hashtable defens = data["defending_troops"] as Hashtable;
        // This count row is added straight under contentTable, ahead of the container, not inside
        // it as in the other troop sections. A null "amount" shows "0".
        AddTroopCount(contentTable.gameObject, defens["amount"] == null ? "0" : defens["amount"].ToString());

        GameObject cc = NGUITools.AddChild(contentTable.gameObject, container);
        AddSubtitle("TROOPS", cc);

        Hashtable t = defens["tier"] as Hashtable;

        if (t != null)
        {
            // Tier keys are sorted by the integer after their first character and then added from
            // the end of the list. For example "t1", "t10", "t2" sort to t1, t2, t10 and are added
            // as t10, t2, t1. A key whose suffix is not an integer makes int.Parse throw.
            ArrayList ar = new ArrayList(t.Keys);
            List<string> arr = new List<string>((string[])ar.ToArray(typeof(string)));
            arr.Sort((string x, string y) =>
            { return int.Parse(x.Substring(1)).CompareTo(int.Parse(y.Substring(1))); });
            for (int i = arr.Count - 1; i >= 0; i--)
            {
                GameObject m = NGUITools.AddChild(cc, tier);
                m.GetComponent<TierListComponent>().FeedData(new TierComponentData(arr[i].ToString(), t[arr[i]] as Hashtable));
            }
        }
        cc.GetComponent<TableContainer>().ResetPosition();
    }
    private void DrawMarchingTroop(Hashtable data)
    {
        if (!data.ContainsKey("march"))
            return;
        Hashtable defens = data["march"] as Hashtable;
        GameObject cc = NGUITools.AddChild(contentTable.gameObject, container);
        AddSubtitle("id_uppercase_troops", cc);
        AddTroopCount(cc, defens["amount"] == null ? "0" : defens["amount"].ToString());

        Hashtable t = defens["tier"] as Hashtable;

        if (t != null)
        {
            ArrayList ar = new ArrayList(t.Keys);
            List<string> arr = new List<string>((string[])ar.ToArray(typeof(string)));
            arr.Sort((string x, string y) =>
            { return int.Parse(x.Substring(1)).CompareTo(int.Parse(y.Substring(1))); });
            for (int i = arr.Count - 1; i >= 0; i--)
            {
                GameObject m = NGUITools.AddChild(cc, tier);
                m.GetComponent<TierListComponent>().FeedData(new TierComponentData(arr[i].ToString(), t[arr[i]] as Hashtable));
            }
        }
        cc.GetComponent<TableContainer>().ResetPosition();

    }

    private void DrawTrap(Hashtable data)
    {
        if (!data.ContainsKey("traps"))
            return;
        Hashtable defens = data["traps"] as Hashtable;
        GameObject cc = NGUITools.AddChild(contentTable.gameObject, container);
        AddSubtitle("TRAPS", cc);
        // Unlike the defending and march sections, "amount" is read here without a null check, so
        // traps data must carry it.
        AddTroopCount(cc, defens["amount"].ToString());
        Hashtable t = defens["tier"] as Hashtable;

        if (t != null)
        {
            ArrayList ar = new ArrayList(t.Keys);
            List<string> arr = new List<string>((string[])ar.ToArray(typeof(string)));
            arr.Sort((string x, string y) =>
            { return int.Parse(x.Substring(1)).CompareTo(int.Parse(y.Substring(1))); });
            for (int i = arr.Count - 1; i >= 0; i--)
            {
                GameObject m = NGUITools.AddChild(cc, tier);
                m.GetComponent<TierListComponent>().FeedData(new TierComponentData(arr[i].ToString(), t[arr[i]] as Hashtable));
            }
        }
        cc.GetComponent<TableContainer>().ResetPosition();
    }

    private void DrawReinforceTroop(Hashtable data)
    {
        if (!data.ContainsKey("reinforcing_troops"))
            return;
        Hashtable defens = data["reinforcing_troops"] as Hashtable;
        GameObject cc = NGUITools.AddChild(contentTable.gameObject, container);
        AddSubtitle("REINFORCE TROOPS", cc);
        AddTroopCount(cc, defens["amount"].ToString());
        // Every entry except "amount" is taken as one reinforcing player's Hashtable, whose
        // "troops" sub-table holds the "tier" table. Tier data is collected into a list, highest
        // tier first, and the whole list is passed to that player's row.
        foreach (DictionaryEntry kvp in defens)
        {
            if (kvp.Key.ToString() != "amount")
            {
                var p = (kvp.Value as Hashtable)["troops"] as Hashtable;
                Hashtable t = p["tier"] as Hashtable;
                List<TierComponentData> data1 = new List<TierComponentData>();
                if (t != null)
                {
                    {
                        ArrayList ar = new ArrayList(t.Keys);
                        List<string> arr = new List<string>((string[])ar.ToArray(typeof(string)));
                        arr.Sort((string x, string y) =>
                        { return int.Parse(x.Substring(1)).CompareTo(int.Parse(y.Substring(1))); });
                        for (int i = arr.Count - 1; i >= 0; i--)
                        {
                            TierComponentData data11 = new TierComponentData(arr[i].ToString(), t[arr[i]] as Hashtable);
                            data1.Add(data11);
                        }
                    }
                }

                // The player row is a sibling of the section container under contentTable, and the
                // container is handed to the component through its parent field. This section does
                // not call ResetPosition on the container.
                GameObject m = NGUITools.AddChild(contentTable.gameObject, reinforceTroop);
                var p1 = m.GetComponent<ReinforcePlayerWithTierComponent>();
                p1.parent = cc;
                p1.FeedData(new ReinforcePlayerWithTierComponentData(data1, (kvp.Value as Hashtable)));
            }
        }
    }
    private void DrawResearch()
    {
        if (!param.hashtable.ContainsKey("research_benefits"))
            return;
        GameObject cc = NGUITools.AddChild(contentTable.gameObject, container);
        AddSubtitle("id_uppercase_research", cc);
        Hashtable data = param.hashtable["research_benefits"] as Hashtable;
        // The research and talent sections follow the reinforce pattern: the component prefab goes
        // under contentTable and receives the container as parent.
        GameObject m = NGUITools.AddChild(contentTable.gameObject, research);
        var p = m.GetComponent<ResearchComponent>();
        p.parent = cc;
        p.FeedData(new ResearchComponentData(data));
        cc.GetComponent<TableContainer>().ResetPosition();
    }
    private void DrawTalent()
    {
        if (!param.hashtable.ContainsKey("lord_benefits"))
            return;
        GameObject cc = NGUITools.AddChild(contentTable.gameObject, container);
        AddSubtitle("id_uppercase_lord_talents", cc);
        Hashtable data = param.hashtable["lord_benefits"] as Hashtable;
        GameObject m = NGUITools.AddChild(contentTable.gameObject, talent);
        var p = m.GetComponent<TalentComponent>();
        p.parent = cc;
        p.FeedData(new TalentComponentData(data));
        cc.GetComponent<TableContainer>().ResetPosition();
    }
    private void DrawFailure()
    {
        if (!param.hashtable.ContainsKey("fail"))
            return;
        GameObject cc = NGUITools.AddChild(contentTable.gameObject, container);
        GameObject m = NGUITools.AddChild(cc, oneLabel);
        // The "fail" value is appended to a key prefix before localization, for example "3" gives
        // the key "scout_fail_reason_3". This section has no subtitle.
        m.GetComponentInChildren<UILabel>().text = Utils.XLAT("scout_fail_reason_" + param.hashtable["fail"].ToString());
        cc.GetComponent<TableContainer>().ResetPosition();
    }

    /// <summary>
    /// Callers pass a localization key, and it goes through Utils.XLAT here.
    /// </summary>
    private void AddSubtitle(string titleKey, GameObject parent)
    {
        GameObject title = NGUITools.AddChild(parent, subTitle);
        title.GetComponentInChildren<UILabel>().text = Utils.XLAT(titleKey);
    }
    private void AddTroopCount(GameObject parent, string count)
    {
        GameObject num = NGUITools.AddChild(parent, troopCount);
        // The troop-count prefab must have a child named "TroopCountLabel" that carries the
        // UILabel.
        num.transform.Find("TroopCountLabel").GetComponent<UILabel>().text = count;
    }
}
