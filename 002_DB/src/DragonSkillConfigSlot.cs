/*
 * One learned skill group in the config dialog's light or dark list, showing the player's highest
 * learned level of that group and whether it is equipped for the current usability. SetData stores
 * the usability, group and equip callback and resolves the top learned skill before UpdateUI
 * draws. A single tap waits 0.3 s and then opens the detail popup in equip mode; a double tap
 * within that time cancels the pending popup and equips directly through the callback. The
 * container calls UpdateUI again on dragon data changes.
 */
using System.Collections;
using UI;
using UnityEngine;

public class DragonSkillConfigSlot : MonoBehaviour
{
    public UITexture m_SkillIcon;
    public UILabel   m_SkillLevel;
    public GameObject m_Equipped;

    private string                      m_Usablity;
    private OnDragonSkillEquipCallback  m_OnEquip;
    private ConfigDragonSkillGroupInfo  m_DragonSkillGroup;
    private ConfigDragonSkillMainInfo   m_DragonSkill;

    private Coroutine m_DoubleClickRoutine;

    public void SetData(string usability, ConfigDragonSkillGroupInfo dragonSkillGroupInfo, OnDragonSkillEquipCallback onEquip)
    {
        m_Usablity       = usability;
        m_DragonSkillGroup = dragonSkillGroupInfo;
        // Uses the group's highest learned skill, so both the popup and a double tap work with
        // that level's id.
        m_DragonSkill = PlayerData.inst.dragonController.GetLearnedTopLevelSkillOfGroup(m_DragonSkillGroup.internalId);
        m_OnEquip        = onEquip;

        UpdateUI();
    }

    public void OnSingleClicked()
    {
        if (m_DoubleClickRoutine != null)
        {
            StopCoroutine(m_DoubleClickRoutine);
            m_DoubleClickRoutine = null;
        }

        m_DoubleClickRoutine = StartCoroutine(SingleClickTimeout());
    }

    private IEnumerator SingleClickTimeout()
    {
        // The delay lets OnDoubleClicked stop this coroutine before the popup opens.
        yield return new WaitForSeconds(0.3f);

        if (m_DoubleClickRoutine != null)
        {
            StopCoroutine(m_DoubleClickRoutine);
            m_DoubleClickRoutine = null;
        }

        if (m_DragonSkill != null)
        {
            DragonSkillDetailPopup.Parameter parameter = new DragonSkillDetailPopup.Parameter();
            parameter.usability = m_Usablity;
            parameter.skillId = m_DragonSkill.internalId;
            // true makes the popup show the equip button and hands it this slot's equip callback.
            parameter.isDistribute = true;
            parameter.OnEquip = m_OnEquip;
            UIManager.inst.OpenPopup("Dragon/DragonSkillDetailPopup", parameter);
        }
    }

    public void OnDoubleClicked()
    {
        if (m_DoubleClickRoutine != null)
        {
            StopCoroutine(m_DoubleClickRoutine);
            m_DoubleClickRoutine = null;
        }

        if (m_OnEquip != null)
        {
            m_OnEquip(m_DragonSkill.internalId);
        }
    }

    public void UpdateUI()
    {
        BuilderFactory.Instance.HandyBuild(m_SkillIcon, m_DragonSkillGroup.IconPath);
        m_SkillLevel.text = m_DragonSkill.level.ToString();

        // Rechecked on each UpdateUI, so the mark follows equips and unequips made from the bar or
        // the popup.
        bool equipped = PlayerData.inst.dragonData.Skills.IsSetupSkill(m_Usablity, m_DragonSkill.internalId);
        m_Equipped.SetActive(equipped);
    }
}
