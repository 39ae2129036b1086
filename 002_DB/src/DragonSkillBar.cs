/*
 * Manages one dragon skill bar, selected by a usability key, across a fixed set of eight slot
 * widgets. UpdateUI copies the bar's skill ids into the slots and gives each slot its index and
 * the UnEquip callback. Equip fills the first empty unlocked slot, and UnEquip shifts later skills
 * left. Both then send the unlocked slots' ids to "dragon:updateSkillColumn" and toast on success.
 * The number of unlocked slots comes from the config's skill_slot for the dragon's current level.
 * While enabled, the bar redraws on changes to the local player's dragon data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;
using I2.Loc;

public class DragonSkillBar : MonoBehaviour
{
    /// <summary>
    /// m_Slots must hold at least this many entries, because UpdateUI and GetEquippedSlot index 0
    /// to 7.
    /// </summary>
    private const int DRAGON_SKILL_BAR_SLOT_COUNT = 8;
    public DragonSkillBarSlot[] m_Slots;

    /// <summary>
    /// Selects which skill bar is read from the dragon data and names the key in the server
    /// request. It is set by SetData.
    /// </summary>
    private string m_Usability;

    void OnEnable()
    {
        DB.DBManager.inst.DB_Dragon.onDataChanged += OnDragonDataChanged;
    }

    void OnDisable()
    {
        // The handler is removed only while the engine is available and not shutting down.
        if (GameEngine.IsAvailable && !GameEngine.IsShuttingDown)
        {
            DB.DBManager.inst.DB_Dragon.onDataChanged -= OnDragonDataChanged;
        }
    }

    private void OnDragonDataChanged(long generalID)
    {
        // The dragon table is shared by all players' records, so only changes to the local
        // player's record trigger a redraw.
        if (generalID == PlayerData.inst.uid)
        {
            UpdateUI();
        }
    }

    public void SetData(string usability)
    {
        m_Usability = usability;
        UpdateUI();
    }

    private void UpdateUI()
    {
        var skillBar = PlayerData.inst.dragonData.Skills.GetSkillBar(m_Usability);
        for (int i = 0; i < DRAGON_SKILL_BAR_SLOT_COUNT; ++i)
        {
            m_Slots[i].Usability = m_Usability;
            m_Slots[i].SlotIndex = i;
            m_Slots[i].OnUnEquip = UnEquip;
            // Slots beyond the bar's length, or all slots when the bar is null, get id 0.
            if (skillBar != null && i < skillBar.Count)
            {
                m_Slots[i].SetData(skillBar[i]);
            }
            else
            {
                m_Slots[i].SetData(0);
            }
        }
    }

    /// <summary>
    /// Does nothing if the skill is already in a slot or no unlocked slot is empty. Otherwise the
    /// slot shows the skill at once, before the server replies; the reply only adds a toast and a
    /// sound when ret is true.
    /// </summary>
    public void Equip(int skill_id)
    {
        // Try find whether the dragon skill has been equipped on another slot
        var equippedSlot = GetEquippedSlot(skill_id);
        // If we did find the slot
        if (equippedSlot != null)
        {
            // We do nothing now
            return;
        }

        // If the dragon skill was not equipped before
        // Then we look for a free slot
        var freeSlot = GetFreeSlot();
        if (freeSlot != null)
        {
            // Equip the skill to the slot
            freeSlot.SetData(skill_id);

            // Update the server data
            UpdateServerDatabase((ret, data) =>
            {
                if (ret)
                {
                    ConfigDragonSkillGroupInfo skillgroup = ConfigManager.inst.DB_ConifgDragonSkillGroup.GetDragonSkillGroupBySkillId(skill_id);
                    
                    Dictionary<string, string> para2 = new Dictionary<string, string>();
                    para2["skill"] = Utils.XLAT(skillgroup.localization_name);
                    string str = ScriptLocalization.GetWithPara("toast_dragon_skill_assign_success", para2);
                    UIManager.inst.toast.Show(str);

                    AudioManager.Instance.StopAndPlaySound("sfx_city_dragon_skill_assign");
                }
            });
        }

    }

    public void UnEquip(int skill_id)
    {
        DragonSkillBarSlot equippedSlot = GetEquippedSlot(skill_id);
        if (equippedSlot != null)
        {
            // With skill_slot N, slot N-1 is the last unlocked one. For example, with N = 4,
            // removing the skill in slot 1 copies slot 2 into 1 and slot 3 into 2, then clears
            // slot 3, keeping equipped skills packed at the front.
            DragonInfo info = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoByLevel(PlayerData.inst.dragonData.Level);
            int skillUnlockedInDragonSkillBar = info.skill_slot - 1;
            for(int i = equippedSlot.SlotIndex; i < skillUnlockedInDragonSkillBar; i++){
                m_Slots[i].SetData(m_Slots[i + 1].dragonSkillID);
            }
            m_Slots[skillUnlockedInDragonSkillBar].SetData(0);
            UpdateServerDatabase((ret, data) =>
            {
                if (ret)
                {
                    ConfigDragonSkillGroupInfo skillgroup = ConfigManager.inst.DB_ConifgDragonSkillGroup.GetDragonSkillGroupBySkillId(skill_id);
                    Dictionary<string, string> para2 = new Dictionary<string, string>();
                    para2["skill"] = Utils.XLAT(skillgroup.localization_name);
                    string str = ScriptLocalization.GetWithPara("toast_dragon_skill_unassign_success", para2);
                    UIManager.inst.toast.Show(str);
                }
            });
        }
    }

    /// <summary>
    /// Sends {"skill_column": {usability: [ids]}} with the ids from GetUpdateParameters.
    /// </summary>
    private void UpdateServerDatabase(System.Action<bool, object> callback)
    {
        Hashtable ht = new Hashtable();
        ht[m_Usability] = GetUpdateParameters();
        Hashtable put = new Hashtable();
        put["skill_column"] = ht;
        MessageHub.inst.GetPortByAction("dragon:updateSkillColumn").SendRequest(put, callback);
    }

    /// <summary>
    /// Builds one entry per unlocked slot: 0 for an empty slot, otherwise the skill's internalId.
    /// For example, three unlocked slots with skill 101 in slot 0 give [101, 0, 0].
    /// </summary>
    private System.Collections.ArrayList GetUpdateParameters()
    {
        System.Collections.ArrayList param = new System.Collections.ArrayList();

       var info = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoByLevel(PlayerData.inst.dragonData.Level);

        int skillUnlockedInDragonSkillBar = info.skill_slot;
        for (int i = 0; i < skillUnlockedInDragonSkillBar; ++i)
        {
            if (m_Slots[i].dragonSkill == null)
            {
                param.Add(0);
            }
            else
            {
                param.Add(m_Slots[i].dragonSkill.internalId);
            }
        }
        return param;
    }

    /// <summary>
    /// Scans only the unlocked slots, so locked slots are never filled.
    /// </summary>
    private DragonSkillBarSlot GetFreeSlot()
    {
        DragonInfo info = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoByLevel(PlayerData.inst.dragonData.Level);
        int skillUnlockedInDragonSkillBar= info.skill_slot;
        for (int i = 0; i < skillUnlockedInDragonSkillBar; i++)
        {
            if (m_Slots[i].dragonSkill == null)
            {
                return m_Slots[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Scans all eight slots, so a skill in a slot past the unlocked count is still found.
    /// </summary>
    private DragonSkillBarSlot GetEquippedSlot(int skill_id)
    {
        for (int i = 0; i < DRAGON_SKILL_BAR_SLOT_COUNT; i++)
        {
            if(m_Slots[i].dragonSkill != null && m_Slots[i].dragonSkill.internalId == skill_id)
            {
                return m_Slots[i];
            }
        }
        return null;
    }
}
