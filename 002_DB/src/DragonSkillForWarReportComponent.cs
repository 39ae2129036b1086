/*
 * Renders a war report's dragon and its skills. The dragon icon comes from tendency and level.
 * Each nonzero skill id is looked up in the skill config, then in its skill group, to get an icon
 * path, and that icon is labelled with the skill level. All skill icons go to the
 * IconListComponent as one list.
 */
using System.Collections.Generic;
/*
 * @description 战争报告-出战记录-龙技能
 * */

public class DragonSkillForWarReportComponent : ComponentRenderBase {
    public Icon dragon;
    public IconListComponent skillList;

    public override void Init()
    {
        base.Init();
        DragonSkillForWarReportComponentData d = data as DragonSkillForWarReportComponentData;
        // Missing data, or data of another type, hides the component.
        if (d == null)
        {
            gameObject.SetActive(false);
            return;
        }

        //1. set dragon
        dragon.FeedData(new IconData(DragonUtils.GetDragonIconPath(int.Parse(d.tendency), int.Parse(d.level)), new string[] { d.level }));

        //2. set skilllist
        List<IconData> allSkillData = new List<IconData>();

        // A null skill list yields an empty icon list, so every slot in skillList is hidden.
        if (d.skill != null)
        {
            foreach (string skillId in d.skill)
            {
                // An id of "0" marks an empty slot and is skipped; ids that are not numbers make
                // int.Parse throw.
                if (int.Parse(skillId) == 0)
                    continue;
                ConfigDragonSkillMainInfo info = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo(int.Parse(skillId));
                ConfigDragonSkillGroupInfo groupInfo = ConfigManager.inst.DB_ConifgDragonSkillGroup.GetDragonSkillGroupInfo(info.group_id);
                // A level of zero or less is shown as "0".
                IconData skillData = new IconData(groupInfo.IconPath, new string[] { info.level > 0 ? info.level.ToString() : "0"});
                allSkillData.Add(skillData);
            }
        }

        IconListComponentData iconList = new IconListComponentData(allSkillData);
        skillList.FeedData(iconList);
    }
}

public class DragonSkillForWarReportComponentData : IComponentData
{
    public string level;
    public string tendency;
    public List<string> skill;

}
