/*
 * Renders a hero's dragon and skills. When no_dragon is 1, a localized notice replaces the dragon
 * icon; otherwise the icon is built from tendency and level. Skills arrive as a map from group id
 * to level, and each entry becomes an icon with the group's icon path and its level as the label,
 * passed to the IconListComponent.
 */
using System.Collections.Generic;
/*
 * @description 英雄的龙
 * */

public class DragonWithSkillComponent : ComponentRenderBase {
    public Icon dragon;
    public IconListComponent skillList;
    public UILabel noDragonLabel;

    public override void Init()
    {
        base.Init();
        DragonWithSkillComponentData d = data as DragonWithSkillComponentData;
        // Missing data, or data of another type, hides the component.
        if (d == null)
        {
            gameObject.SetActive(false);
            return;
        }

        //1. set dragon
        if (int.Parse(d.no_dragon) == 1)
        {
            // no_dragon must parse as an int; any value other than 1 shows the dragon instead.
            noDragonLabel.gameObject.SetActive(true);
            noDragonLabel.text = Utils.XLAT("mail_scout_report_no_dragon_notice");
            dragon.gameObject.SetActive(false);
        }
        else
        {
            noDragonLabel.gameObject.SetActive(false);
            dragon.gameObject.SetActive(true);
            dragon.FeedData(new IconData(DragonUtils.GetDragonIconPath(int.Parse(d.tendency), int.Parse(d.level)), new string[] { d.level }));
        }
        

        //2. set skilllist
        List<IconData> allSkillData = new List<IconData>();

        // Skills are listed even when there is no dragon.
        if (d.skill != null)
        {
            foreach (System.Collections.Generic.KeyValuePair<string, string> pair in d.skill)
            {
                ConfigDragonSkillGroupInfo groupInfo = ConfigManager.inst.DB_ConifgDragonSkillGroup.GetDragonSkillGroupInfo(int.Parse(pair.Key));
                // Positive levels are shown as given, for example "3"; "0" or less gives an empty
                // label, unlike the war-report component, which shows "0".
                IconData skillData = new IconData(groupInfo.IconPath, new string[] { int.Parse(pair.Value) > 0 ? pair.Value.ToString() : string.Empty });
                allSkillData.Add(skillData);
            }
        }

        IconListComponentData iconList = new IconListComponentData(allSkillData);
        skillList.FeedData(iconList);
    }
}

public class DragonWithSkillComponentData : IComponentData
{
    public string level; // 10
    public string tendency; //1
    public string no_dragon;//0
    
    /// <summary>
    /// key: group id
    /// value: level
    /// </summary>
    public Dictionary<string, string> skill;
}
