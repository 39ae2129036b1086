/*
 * Shows one usability's row of equipped dragon skills in the main skill dialog, with a title, a
 * type icon and up to eight items. Refresh creates the items on first use, reads the equipped ids
 * for this usability from the player's dragon data, and sets each item as a skill, an empty open
 * slot, or a locked slot labelled with the dragon level that opens it. The lock level comes from
 * scanning the dragon configs sorted by level for the next level with more slots than counted so
 * far. ConfigSkill opens the config dialog on the tab matching type, and Clear releases the type
 * icon and clears every item.
 */
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class DragonSkillContainer : MonoBehaviour
{
    public UILabel        title;
    public UITexture      typeIcon;

    /// <summary>
    /// Items in display order; Init fills it from SkillItemPrefab when the inspector leaves it
    /// empty.
    /// </summary>
    public DragonSkillItem[] skills;

    public enum SkillType
    {
        Attack,
        Defense,
        Gather,
        Monster
    }

    /// <summary>
    /// Drives the title, icon, dialog tab and usability name; Attack, Defense, Gather and Monster
    /// map to tabs 0 to 3 and to "attack", "defend", "gather" and "attack_monster".
    /// </summary>
    public SkillType      type;

    public UITable        table;

    public DragonSkillItem  SkillItemPrefab;
    private int MaxCount = 8;

    void Start()
    {
       
    }

    void Init()
    {
        // Items are built once; later Refresh calls reuse them.
        if (skills == null || skills.Length == 0)
        {
            skills = new DragonSkillItem[MaxCount];
            for (int i = 0; i < MaxCount; i++)
            {
                GameObject go = NGUITools.AddChild(table.gameObject, SkillItemPrefab.gameObject);
                NGUITools.SetActive(go, true);
                DragonSkillItem item = go.GetComponent<DragonSkillItem>();

                skills[i] = item;
            }
        }
    }

    public void ConfigSkill()
    {
        DragonSkillConfigDialog.Parameter param = new DragonSkillConfigDialog.Parameter();
        // Opens the config dialog on the tab for this row, so the same usability is shown there.
        param.tabIndex = GetIndex();
        UIManager.inst.OpenDlg("Dragon/DragonSkillConfigDialog", param, true, true, true);
    }
    
    public void Clear()
    {
        BuilderFactory.Instance.Release(typeIcon);

        for (int i = 0; i < skills.Length; i++)
        {
            DragonSkillItem item = skills[i];
            item.Clear();
        }
    }

    public void Refresh()
    {
        Init();

        List<int> skillIDList = GetSkillData();
        title.text = GetTitle();
        var iconPath = GetTypeIconPath();
        BuilderFactory.Instance.HandyBuild(typeIcon, iconPath, null);
        List<DragonInfo> list = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoList();
        // Sorted ascending by level so the search below walks through higher levels in order.
        list.Sort(CompareDragon);
        DragonInfo dragonInfo = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoByLevel(PlayerData.inst.dragonData.Level);
        int slotCount = dragonInfo.skill_slot;  //配置技能数量
        // Position of the current level's config, the start point when looking for the next slot
        // unlock.
        int index = list.IndexOf(dragonInfo);
        
        for (int i = 0; i < skills.Length; i++)
        {
            DragonSkillItem item = skills[i];
            // An id of 0 or less, or a position past the stored list, counts as no skill.
            if (i < skillIDList.Count && skillIDList[i] > 0)
            {
                item.SetData(skillIDList[i]);
            }
            else
            {
                // Open slots without a skill show the usability's empty placeholder.
                if (slotCount > i)
                {
                    item.Empty(GetSkillTypeName());
                }
                else
                {
                    // Stays 0 when no higher level adds a slot.
                    int unLockLv = 0;   
                    for (int j = index + 1; j < list.Count; j++)
                    {
                        DragonInfo info = list[j];
                        if (info.skill_slot > slotCount)
                        {
                            unLockLv = info.level;
                            break;
                        }

                    }
                    item.Lock(unLockLv);
                    // Raising the count makes the next locked item look for the level after this
                    // one. Example: the current level has 2 slots, levels 5 and 9 have 3 and 4;
                    // item 2 finds level 5, slotCount becomes 3, so item 3 finds level 9.
                    slotCount++;
                }
            }
        }
    }

    private string GetTypeIconPath()
    {
        // Unlike the bar slot, an unmatched type still returns the folder prefix alone.
        string path = "Texture/Dragon/";
        switch (type)
        {
            case SkillType.Attack:
                path += "icon_dragon_skill_attack";
                break;
            case SkillType.Defense:
                path += "icon_dragon_skill_defense";
                break;
            case SkillType.Gather:
                path += "icon_dragon_skill_gather";
                break;
            case SkillType.Monster:
                path += "icon_dragon_skill_monster";
                break;
        }

        return path;
    }

    private string GetTitle()
    {
        string key = string.Empty;
        switch (type)
        {
            case SkillType.Attack:
                key = "dragon_skill_attack_title";
                break;
            case SkillType.Defense:
                key = "dragon_skill_defense_title";
                break;
            case SkillType.Gather:
                key = "dragon_skill_gather_title";
                break;
            case SkillType.Monster:
                key = "dragon_skill_monster_title";
                break;
        }

        return I2.Loc.ScriptLocalization.Get(key);
    }

    private int GetIndex()
    {
        int index = 0;
        switch (type)
        {
            case SkillType.Defense:
                index = 1;
                break;
            case SkillType.Gather:
                index = 2;
                break;
            case SkillType.Monster:
                index = 3;
                break;
        }
        return index;
    }

    private string GetSkillTypeName()
    {
        string name = string.Empty;
        switch (type)
        {
            case SkillType.Attack:
                name = "attack";
                break;
            case SkillType.Defense:
                name = "defend";
                break;
            case SkillType.Gather:
                name = "gather";
                break;
            case SkillType.Monster:
                name = "attack_monster";
                break;
        }
        return name;
    }

    private int CompareDragon(DragonInfo a, DragonInfo b)
    {
        // Orders dragon configs by ascending level for the sort in Refresh.
        return a.level.CompareTo(b.level);
    }

    /// <summary>
    /// Returns the id list held in the dragon data when the usability key exists, otherwise a new
    /// empty list.
    /// </summary>
    private List<int> GetSkillData()
    {
        DB.DragonData.DragonSkillInfo skillInfo = PlayerData.inst.dragonData.Skills;
        string name = GetSkillTypeName();
        List<int> ret = new List<int>();
        if (skillInfo.datas.Count > 0 && skillInfo.datas.ContainsKey(name))
        {
            ret = skillInfo.datas[name];
        }
        return ret;
    }
}
