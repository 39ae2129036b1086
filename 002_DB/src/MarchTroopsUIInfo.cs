/*
 * Builds a troop icon list for one march. Each unit type in the march's troops becomes an icon
 * with name, count and a Roman-numeral tier, ordered by CompareFun. A march not in the local
 * database, or one whose troops are null, yields an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

public class MarchTroopsUIInfo : MonoBehaviour
{
    const string TEXTURE_PATH_PRE = "Texture/Unit/portrait_unit_";
    public IconGroup skillGroup;
    public void SetData(long march_id)
    {
        skillGroup.CreateIcon(GetSkillIconData(march_id));
    }

    private List<IconData> GetSkillIconData(long march_id)
    {
        List<IconData> list = new List<IconData>();
        DB.MarchData data = DB.DBManager.inst.DB_March.Get(march_id);
        // dic keeps each unit config's count so the sorted listTmp can look counts back up when
        // building icons.
        Dictionary<Unit_StatisticsInfo, int> dic = new Dictionary<Unit_StatisticsInfo, int>();
        List<Unit_StatisticsInfo> listTmp = new List<Unit_StatisticsInfo>();
        if(data != null)
        {
            if(data.troopsInfo.troops != null) 
            { 
                foreach (var key in data.troopsInfo.troops.Keys)
			    {
				    Unit_StatisticsInfo info = ConfigManager.inst.DB_Unit_Statistics.GetData(key);
                    dic.Add(info, data.troopsInfo.troops[key].Count);
                    listTmp.Add(info);
			    }
                listTmp.Sort(CompareFun);
                for(int i=0; i<listTmp.Count; ++i)
                {
                    Unit_StatisticsInfo info = listTmp[i];
                    string icon = string.Format("{0}{1}",TEXTURE_PATH_PRE,info.Image);
                    string tierIcon = Utils.GetRomaNumeralsBelowTen(info.Troop_Tier);
                    string unitName = I2.Loc.ScriptLocalization.Get(string.Format("{0}{1}", info.ID, "_name"), false);
                    string unitCount = dic[info].ToString();
                    IconData iconData = new IconData(icon, new string[] { unitName, unitCount, tierIcon });
                    list.Add(iconData);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Higher tier first, then ascending Priority within a tier: tiers 3 and 1 order 3 before 1,
    /// and two tier-2 units with priorities 5 and 2 order 2 before 5.
    /// </summary>
    private int CompareFun(Unit_StatisticsInfo a, Unit_StatisticsInfo b)
    {
        if(a.Troop_Tier == b.Troop_Tier)
        {
            return a.Priority.CompareTo(b.Priority);
        }
        else
        {
            if(a.Troop_Tier < b.Troop_Tier)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }
    }

    public void Clear()
    {
        if (skillGroup != null)
        {
            skillGroup.Clear();
        }
    }
}
