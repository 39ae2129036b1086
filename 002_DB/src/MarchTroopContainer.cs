/*
 * Fills one troop-class block of the march detail popup. SetData sets the class icon and localised
 * title, then collects the march's troop entries whose units belong to that class. It sorts them
 * by tier, highest first, and builds one icon per unit with its portrait, localised name, count
 * and tier numeral. Clear disposes the icons the group created.
 */
using UnityEngine;
using System.Collections.Generic;
using NewHomeCity.DB;
using DB;

public class MarchTroopContainer : MonoBehaviour
{
    private const string TEXTURE_PATH_PRE = "Texture/Unit/portrait_unit_";
    public UISprite typeIcon;
    public UILabel title;
    public IconGroup group;

    TroopType troopType = TroopType.invalid;
    public void SetData(TroopType type, long marchId)
    {
        troopType = type;
        typeIcon.spriteName = GetTroopTypeIconName();
        title.text = GetTroopTypeName();

        MarchData marchData = DBManager.inst.DB_March.Get(marchId);
        List<IconData> renders = new List<IconData>();

        Unit_StatisticsInfo info;

        // Counts are kept in dic keyed by the unit info. The list holds the same infos so they can
        // be sorted without losing their counts.
        Dictionary<Unit_StatisticsInfo, int> dic = new Dictionary<Unit_StatisticsInfo, int>();
        List<Unit_StatisticsInfo> list = new List<Unit_StatisticsInfo>();

        foreach (var item in marchData.troopsInfo.troops.Keys)
        {
            info = ConfigManager.inst.DB_Unit_Statistics.GetData(item);
            if (info.GetUnitType() != type)
                continue;

            int count = marchData.troopsInfo.troops[item].Count;
            dic.Add(info, count);
            list.Add(info);
        }

        // Sorting by tier ascending and then reversing gives the highest tier first; tiers 1, 3, 2
        // end up as 3, 2, 1. The order among units of equal tier is not fixed by the sort.
        list.Sort(CompareHandler);
        list.Reverse();

        for (int i = 0; i < list.Count;i++ )
        {
            info = list[i];
            int count = dic[info];
            IconData data = new IconData();
            // The portrait path is the prefix plus the unit's Image. The contents order is name,
            // count, then tier numeral.
            data.image = string.Format("{0}{1}", TEXTURE_PATH_PRE, info.Image);
            data.contents = new string[3];
            data.contents[0] = I2.Loc.ScriptLocalization.Get(string.Format("{0}{1}", info.ID, "_name"));
            data.contents[1] = count.ToString();
            data.contents[2] = Utils.GetRomaNumeralsBelowTen(info.Troop_Tier);
            renders.Add(data);
        }
       
        group.CreateIcon(renders);
    }

    private int CompareHandler(Unit_StatisticsInfo a, Unit_StatisticsInfo b)
    {
        return a.Troop_Tier.CompareTo(b.Troop_Tier);
    }

    public void Clear()
    {
        group.Dispose();
    }
    /// <summary>
    /// Sprite names exist for the four classes; any other troop type gives an empty name.
    /// </summary>
    private string GetTroopTypeIconName()
    {
        string ret = string.Empty;
        switch (troopType)
        {
            case TroopType.class_infantry:
                ret = "icon_parade_ground_infantry_01";
                break;
            case TroopType.class_ranged:
                ret = "icon_parade_ground_ranged_01";
                break;
            case TroopType.class_cavalry:
                ret = "icon_parade_ground_cavalry_01";
                break;
            case TroopType.class_artyfar:
                ret = "icon_parade_ground_seige_01";
                break;
        }
        return ret;
    }

    /// <summary>
    /// Any other troop type gives an empty key, which is still passed to the localisation lookup.
    /// </summary>
    private string GetTroopTypeName()
    {
        string ret = string.Empty;
        switch (troopType)
        {
            case TroopType.class_infantry:
                ret = "march_info_infantry_title";
                break;
            case TroopType.class_ranged:
                ret = "march_info_ranged_title";
                break;
            case TroopType.class_cavalry:
                ret = "march_info_cavalry_title";
                break;
            case TroopType.class_artyfar:
                ret = "march_info_siege_title";
                break;
        }
        return I2.Loc.ScriptLocalization.Get(ret);
    }

    
}
