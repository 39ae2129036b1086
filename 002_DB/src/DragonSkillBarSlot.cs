/*
 * Shows one slot of the dragon's equipped-skill bar for a single usability and turns taps on it
 * into actions. SetData looks up the skill's main and group configs and the slot's unlock level,
 * then UpdateUI picks one of three looks: locked, empty, or filled with icon and level. A single
 * tap starts a 0.3-second coroutine; a double tap that arrives first cancels it, so only the
 * double-tap handler acts. The delayed single tap opens the detail popup in unequip mode or shows
 * a toast, while a double tap calls OnUnEquip directly. SlotIndex, Usability and OnUnEquip are
 * read by SetData and the tap handlers, so they need to be assigned first.
 */
using System.Collections;
using UI;
using UnityEngine;

/// <summary>
/// 龙技能装备栏上技能按钮
/// </summary>
public class DragonSkillBarSlot : MonoBehaviour
{
    /// <summary>
    /// Folder prefix joined with the name from GetEmptyIconPath to form the placeholder icon path,
    /// e.g. "Texture/Dragon/icon_dragon_skill_attack".
    /// </summary>
    private const string TEXTURE_PATH = "Texture/Dragon/";

    public UITexture m_EmptyIcon;
    public UITexture m_SkillIcon;
    public UILabel   m_SkillLevel;
    public UILabel   m_SlotUnlockLevel;
    
    public GameObject m_LevelObject;
    public GameObject m_EmptyObject;
    public GameObject m_LockObject;

    /// <summary>
    /// Expected to be "attack", "defend", "gather" or "attack_monster"; it picks the placeholder
    /// icon and is passed on to the detail popup.
    /// </summary>
    public string                 Usability;
    /// <summary>
    /// Zero-based position in the bar; IsLocked compares it with the current dragon level's
    /// skill_slot count, and SetData uses it to look up the unlock level.
    /// </summary>
    public int                    SlotIndex;
    public OnDragonSkillUnEquipCallback OnUnEquip;

    private ConfigDragonSkillMainInfo m_DragonSkillMainInfo;
    private ConfigDragonSkillGroupInfo m_DragonSkillGroupInfo;
    private int                       m_UnlockLevel;

    /// <summary>
    /// Pending single-tap timer; non-null means a single tap is waiting to see whether a second tap
    /// follows.
    /// </summary>
    private Coroutine m_DoubleClickRoutine;

    public void SetData(int skill_id)
    {
        m_DragonSkillMainInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo(skill_id);
        // When the main info lookup returns null, the group info stays null too, and UpdateUI
        // shows the slot as empty or locked.
        m_DragonSkillGroupInfo = m_DragonSkillMainInfo != null ?
            ConfigManager.inst.DB_ConifgDragonSkillGroup.GetDragonSkillGroupInfo(m_DragonSkillMainInfo.group_id) :
            null;

        // Fetched whether or not the slot is locked, because both tap toasts and the lock label
        // read it later.
        m_UnlockLevel = ConfigManager.inst.DB_ConfigDragon.GetSlotUnlockLevel(SlotIndex);

        UpdateUI();
    }

    public ConfigDragonSkillMainInfo dragonSkill
    {
        get
        {
            return m_DragonSkillMainInfo;
        }
    }

    public int dragonSkillID
    {
        get
        {
            // 0 stands for an empty slot.
            return m_DragonSkillMainInfo != null ? m_DragonSkillMainInfo.internalId : 0;
        }
    }

    public void OnSingleClick()
    {
        // Restarting the timer means a burst of single taps acts only once, 0.3 s after the last
        // one.
        if (m_DoubleClickRoutine != null)
        {
            StopCoroutine(m_DoubleClickRoutine);
            m_DoubleClickRoutine = null;
        }

        m_DoubleClickRoutine = StartCoroutine(SingleClickTimeout());
    }

    private IEnumerator SingleClickTimeout()
    {
        // The delay gives OnDoubleClick time to stop this coroutine before the single-tap action
        // runs.
        yield return new WaitForSeconds(0.3f);

        // Clears the stored handle so later taps see no pending timer.
        if (m_DoubleClickRoutine != null)
        {
            StopCoroutine(m_DoubleClickRoutine);
            m_DoubleClickRoutine = null;
        }

        if (!IsLocked())
        {
            if (m_DragonSkillMainInfo != null)
            {
                DragonSkillDetailPopup.Parameter parameter = new DragonSkillDetailPopup.Parameter();
                parameter.usability                        = Usability;
                parameter.skillId                          = m_DragonSkillMainInfo.internalId;
                // false puts the popup in unequip mode: it shows the unequip button and passes
                // this slot's OnUnEquip along.
                parameter.isDistribute                     = false;
                parameter.OnUnEquip                        = OnUnEquip;
                UIManager.inst.OpenPopup("Dragon/DragonSkillDetailPopup", parameter);
            }
            else
            {
                string content = I2.Loc.ScriptLocalization.Get("dragon_skill_assign_empty_slot_tip");
                UIManager.inst.toast.Show(content, null);
            }
        }
        else
        {
            var paramters = new System.Collections.Generic.Dictionary<string, string>();
            // The "num" parameter of the locked toast gets the unlock level, e.g. "5" for a slot
            // that opens at dragon level 5.
            paramters["num"] = m_UnlockLevel.ToString();
            string content = I2.Loc.ScriptLocalization.GetWithPara("toast_dragon_skill_slot_locked", paramters);
            UIManager.inst.toast.Show(content, null);
        }
    }

    public void OnDoubleClick()
    {
        if (m_DoubleClickRoutine != null)
        {
            StopCoroutine(m_DoubleClickRoutine);
            m_DoubleClickRoutine = null;
        }

        // A double tap on a filled slot unequips at once without a popup. Otherwise it gives the
        // same toast a single tap would, but here the skill is checked before the lock.
        if (m_DragonSkillMainInfo != null && OnUnEquip != null)
        {
            OnUnEquip(m_DragonSkillMainInfo.internalId);
        }
        else
        {
            if (IsLocked())
            {
                var paramters = new System.Collections.Generic.Dictionary<string, string>();
                paramters["num"] = m_UnlockLevel.ToString();
                string content = I2.Loc.ScriptLocalization.GetWithPara("toast_dragon_skill_slot_locked", paramters);
                UIManager.inst.toast.Show(content, null);
            }
            else
            {
                string content = I2.Loc.ScriptLocalization.Get("dragon_skill_assign_empty_slot_tip");
                UIManager.inst.toast.Show(content, null);
            }
        }
    }

    private void UpdateUI()
    {
        // The placeholder icon is rebuilt on every refresh, whatever state follows.
        BuilderFactory.Instance.HandyBuild(m_EmptyIcon, TEXTURE_PATH + GetEmptyIconPath(Usability));
        
        if (!IsLocked())
        {
            if (m_DragonSkillMainInfo != null)
            {
                BuilderFactory.Instance.HandyBuild(m_SkillIcon, m_DragonSkillGroupInfo.IconPath);
                m_SkillLevel.text = m_DragonSkillMainInfo.level.ToString();
                
                m_LevelObject.SetActive(true);
                m_EmptyObject.SetActive(false);
                m_LockObject.SetActive(false);
            }
            else
            {
                // Clearing the texture keeps an earlier skill icon from lingering when the slot is
                // set to a different skill.
                m_SkillIcon.mainTexture = null;
                
                m_LevelObject.SetActive(false);
                m_EmptyObject.SetActive(true);
                m_LockObject.SetActive(false);
            }
        }
        else
        {
            m_SkillIcon.mainTexture = null;

            m_LevelObject.SetActive(false);
            m_EmptyObject.SetActive(false);
            m_LockObject.SetActive(true);

            // e.g. "Lv. 10" for a slot that unlocks at dragon level 10.
            m_SlotUnlockLevel.text = "Lv. " + m_UnlockLevel.ToString();
        }
    }

    /// <summary>
    /// Reads the current dragon level on every call, so the taps follow level-ups even if SetData
    /// is not called again.
    /// </summary>
    private bool IsLocked()
    {
        // 根据当前龙等级，判断技能槽是否开启
        DragonInfo info = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoByLevel(PlayerData.inst.dragonData.Level);
        int slotCount = info.skill_slot;

        // Example: with skill_slot 3, indices 0–2 are open and 3 onward are locked.
        return SlotIndex >= slotCount;
    }

    /// <summary>
    /// Returns an empty string for any other usability, so the path becomes just the folder prefix.
    /// </summary>
    private static string GetEmptyIconPath(string type)
    {
        switch(type)
        {
            case "attack":
                return "icon_dragon_skill_attack";
            case "defend":
                return "icon_dragon_skill_defense";
            case "gather":
                return "icon_dragon_skill_gather";
            case "attack_monster":
                return "icon_dragon_skill_monster";
        }

        return string.Empty;
    }
}
