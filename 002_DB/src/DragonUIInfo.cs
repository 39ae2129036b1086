/*
 * Shows a dragon's icon and one skill bar. SetDragon hides the whole object when the id is not in
 * the local dragon database. Otherwise it shows the icon for the given tendency and level, and
 * builds skill icons for skillType. Clear disposes the icon and clears the skill group when they
 * are assigned.
 */
using System.Collections.Generic;
using UnityEngine;
using DB;

public class DragonUIInfo : MonoBehaviour
{
    public Icon dragonIcon;
    public IconGroup skillGroup;
    private long dragonId;
    public void SetDragon(long dragonId, string skillType, int tendency, int level)
    {
        this.dragonId = dragonId;
        DragonData dragonData = DBManager.inst.DB_Dragon.Get(dragonId);
        if(dragonData == null)
        {
            NGUITools.SetActive(gameObject, false);
        }
        else
        {
            NGUITools.SetActive(gameObject, true);
            string iconPath = DragonUtils.GetDragonIconPath(tendency, level);
            dragonIcon.SetSingleData(level.ToString(), iconPath);
            skillGroup.CreateIcon(GetSkillIconData(skillType));
        }
    }

    /// <summary>
    /// Reads the dragonId stored by SetDragon, which calls this only after finding the dragon.
    /// Skill id 0 marks an empty bar slot and is skipped. Each other skill shows its group's icon
    /// labelled with the skill's level. A null bar yields an empty list.
    /// </summary>
    private List<IconData> GetSkillIconData(string skillType)
    {
        List<IconData> list = new List<IconData>();
        DragonData data = DBManager.inst.DB_Dragon.Get(dragonId);
        List<int> skillList = data.Skills.GetSkillBar(skillType);
        if(skillList != null)
        {
            for(int i = 0; i < skillList.Count; ++i)
            {
                if(skillList[i] != 0)
                {
                    var skillMain = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo(skillList[i]);
                    var skillGroup= ConfigManager.inst.DB_ConifgDragonSkillGroup.GetDragonSkillGroupBySkillId(skillList[i]);
                    var data1 = new IconData(skillGroup.IconPath, new string[] { skillMain.level.ToString()});
                    list.Add(data1);
                }
            }
        }

        return list;
    }

    public void Clear()
    {
        if (dragonIcon != null)
        {
            dragonIcon.Dispose();
        }
        if (skillGroup != null)
        {
            skillGroup.Clear();
        }
    }
}
