/*
 * Popup with one dragon skill's icon, name, description, level and first bonus, plus either an
 * equip or an unequip button. The caller's Parameter chooses the mode through isDistribute and
 * supplies the matching callback; OnShow resolves the skill's main and group configs from skillId
 * before UpdateUI fills the view. In equip mode the equip button is disabled when the skill is
 * already set up for the usability or that usability's bar is full. Both button handlers close the
 * popup first and then pass the skill's id to the callback.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

public class DragonSkillDetailPopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public string usability;
        public int    skillId;
        /// <summary>
        /// true is equip mode, opened from the config list; false is unequip mode, opened from the
        /// bar.
        /// </summary>
        public bool   isDistribute;
        public OnDragonSkillEquipCallback OnEquip;
        public OnDragonSkillUnEquipCallback OnUnEquip;
    }

    public UILabel m_SkillName;
    public UILabel m_SkillDesc;
    public UILabel m_SkillLevel;
    public UILabel m_Bonus;
    public UITexture m_SkillIcon;
    public UIButton m_Distribute;
    public UIButton m_Undistribute;

    private Parameter m_Parameter;

    private ConfigDragonSkillMainInfo m_DragonSkillMainInfo;
    private ConfigDragonSkillGroupInfo m_DragonSkillGroupInfo;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        m_Parameter = orgParam as Parameter;
        m_DragonSkillMainInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo(m_Parameter.skillId);
        m_DragonSkillGroupInfo = m_DragonSkillMainInfo != null ?
            ConfigManager.inst.DB_ConifgDragonSkillGroup.GetDragonSkillGroupInfo(m_DragonSkillMainInfo.group_id) :
            null;

        UpdateUI();
    }

    public override void OnHide( UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    private void UpdateUI()
    {
        // Exactly one of the two buttons is shown.
        m_Distribute.gameObject.SetActive(m_Parameter.isDistribute);
        m_Undistribute.gameObject.SetActive(!m_Parameter.isDistribute);

        // With no main info only the button choice is applied and the rest of the view is left as
        // is.
        if(m_DragonSkillMainInfo != null)
        {
            BuilderFactory.Instance.HandyBuild(m_SkillIcon, m_DragonSkillGroupInfo.IconPath);
            m_SkillName.text = Utils.XLAT(m_DragonSkillGroupInfo.localization_name);
            m_SkillDesc.text = Utils.XLAT(m_DragonSkillGroupInfo.localization_description);
            m_SkillLevel.text = m_DragonSkillMainInfo.level.ToString();

            List<Benefits.BenefitValuePair> pairList = m_DragonSkillMainInfo.benefit.GetBenefitsPairs();
            // Only the first benefit pair is shown as the bonus.
            int internalId = pairList[0].internalID;
            double value = pairList[0].value;

            // The property's Format decides how GetBenefitValueString writes the value.
            PropertyDefinition prop = ConfigManager.inst.DB_Properties[internalId];
            SetBonus(value, prop);

            if(m_Parameter.isDistribute)
            {
                bool equipped = PlayerData.inst.dragonData.Skills.IsSetupSkill(m_Parameter.usability, m_Parameter.skillId);
                bool isFull = PlayerData.inst.dragonController.IsFull(m_Parameter.usability);
                // Enabled only when the skill is not yet equipped for this usability and the bar
                // still has room.
                m_Distribute.isEnabled = !equipped && !isFull;
            }
        }
    }

    private void SetBonus(double value, PropertyDefinition prop)
    {
        m_Bonus.text = Utils.GetBenefitValueString(prop.Format, value);
    }

    public void OnEquip()
    {
        // The popup closes before the callback runs; m_Parameter and the skill info are still held
        // by this object, so the call can use them.
        OnCloseClick();

        if(m_Parameter.OnEquip != null)
        {
            m_Parameter.OnEquip(m_DragonSkillMainInfo.internalId);
        }
    }

    public void OnUnEquip()
    {
        OnCloseClick();

        if (m_Parameter.OnUnEquip != null)
        {
            m_Parameter.OnUnEquip(m_DragonSkillMainInfo.internalId);
        }
    }

    public void OnCloseClick()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
