/*
 * Dialog where the player assigns learned dragon skills to the bar of one usability, picked with
 * four toggles. OnShow points both panels' OnEquip at the skill bar, resets the remembered tab and
 * switches on the requested toggle, or toggle 0 when no parameter is given. Toggle events reach
 * OnToggleValueChanged, which reloads the light and dark learned-skill lists and the bar only when
 * the selected tab really changed. GetUsability maps tab 0 to attack, 1 to defend, 2 to gather and
 * 3 to attack_monster.
 */
using UI;
using UnityEngine;
using System.Collections.Generic;

public class DragonSkillConfigDialog : Dialog
{
    public class Parameter : Dialog.DialogParameter
    {
        /// <summary>
        /// Index into m_Toggles; it also selects the usability through GetUsability.
        /// </summary>
        public int tabIndex;
    }

    public UIToggle[] m_Toggles;
    public DragonSkillConfigContainer m_LightPanel;
    public DragonSkillConfigContainer m_DarkPanel;
    public DragonSkillBar m_SkillBar;

    /// <summary>
    /// -1 means no tab is loaded yet, so the first toggle event after OnShow always loads data.
    /// </summary>
    private int m_SelectedIndex = -1;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        m_LightPanel.OnEquip = OnEquip;
        m_DarkPanel.OnEquip = OnEquip;

        Parameter param = orgParam as Parameter;
        // Reset before Set(true) so the lists reload even when the same tab as last time is
        // chosen.
        m_SelectedIndex = -1;
        if(param != null)
        {
            m_Toggles[param.tabIndex].Set(true);
        }
        else
        {
            m_Toggles[0].Set(true);
        }
    }

    

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    public void OnToggleValueChanged()
    {
        int selectedIndex = GetSelectedIndex();
        // Events where no toggle is on, or the selection is unchanged, are skipped so the lists
        // are not rebuilt twice.
        if (m_SelectedIndex != selectedIndex && selectedIndex != -1)
        {
            m_SelectedIndex = selectedIndex;

            string usability = GetUsability();
            List<ConfigDragonSkillGroupInfo> lightSkillGroupList = DB.DBManager.inst.DB_DragonSkill.GetLearnedDragonSkillGroupsByTypeAndUsability(ConfigDragonSkillGroupInfo.LIGHT, usability);
            List<ConfigDragonSkillGroupInfo> darkSkillGroupList = DB.DBManager.inst.DB_DragonSkill.GetLearnedDragonSkillGroupsByTypeAndUsability(ConfigDragonSkillGroupInfo.DARK, usability);

            m_LightPanel.UpdateUI(usability, lightSkillGroupList);
            m_DarkPanel.UpdateUI(usability, darkSkillGroupList);
            m_SkillBar.SetData(usability);
        }
    }

    void OnEquip(int skill_id)
    {
        m_SkillBar.Equip(skill_id);
    }

    void OnUnEquip(int skill_id)
    {
        m_SkillBar.UnEquip(skill_id);
    }

    string GetUsability()
    {
        switch (m_SelectedIndex)
        {
            case 0:
                return "attack";
            case 1:
                return "defend";
            case 2:
                return "gather";
            case 3:
                return "attack_monster";
        }

        return string.Empty;
    }

    int GetSelectedIndex()
    {
        for(int i = 0; i < m_Toggles.Length; i++)
        {
            if(m_Toggles[i].value)
            {
                return i;
            }
        }
        // -1 when no toggle is on.
        return -1;
    }
}
