/*
 * Holds the legend experience table and works out which level a given XP total reaches. BuildDB
 * parses rows into lookups by string id and internal id, then copies them into pointList sorted by
 * ascending totalXP. GetLegendLevelByXP, GetLegendMaxLevel and GetLegenMaxPoint all read that
 * sorted list and need BuildDB to have produced at least one row.
 */
using System.Collections;
using System.Collections.Generic;

[Config(Name = "legend_points")]
public class LegendPointInfo
{
	public int internalId;
	[Config(Name = "id")]
	public string ID;
	[Config(Name = "legend_level")]
	public int legendLevel;
	[Config(Name = "total_xp")]
	public int totalXP;
	[Config(Name = "power")]
	public int power;
	[Config(Name = "skill_points")]
	public int skillPoints;
}

public class ConfigLegendPoint
{
	private Dictionary<string, LegendPointInfo> datas;
    private Dictionary<int, LegendPointInfo> dicByUniqueId;
    List<LegendPointInfo> pointList;
	
	ConfigParse parse = new ConfigParse();
	
	public void BuildDB(object res) {
        parse.Parse<LegendPointInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
		this.pointList = new List<LegendPointInfo>();
		Dictionary<int, LegendPointInfo>.Enumerator e = this.dicByUniqueId.GetEnumerator();
		while(e.MoveNext())
		{
			this.pointList.Add(e.Current.Value);
		}
        this.pointList.Sort(Compare);
	}
    
    static int Compare(LegendPointInfo a, LegendPointInfo b)
    {
        return a.totalXP - b.totalXP;
    }
	
	public void Clear() {
		if (datas != null) {
            datas.Clear();
            datas = null;
        }

        if (dicByUniqueId != null) {
            dicByUniqueId.Clear();
            dicByUniqueId = null;
        }
	}
    
    /// <summary>
    /// Finds the first row, in ascending XP order, whose totalXP is above xp, and returns that
    /// row's level minus one with its totalXP in nextXp. With rows (level 1, 0 XP), (2, 100) and
    /// (3, 250), xp 120 stops at the 250 row and returns level 2 with nextXp 250. Xp 300 passes
    /// every row and returns the last row's level 3 with nextXp 250. The minus one relies on levels
    /// rising by one per row.
    /// </summary>
    public int GetLegendLevelByXP(long xp, out int nextXp) {
        int r = GetLegendMaxLevel();
        nextXp = GetLegenMaxPoint();
        int count = this.pointList.Count;
        for (int i = 0; i < count; i ++) 
        {
            LegendPointInfo temp = this.pointList[i];
            if (xp < temp.totalXP) {
                r = temp.legendLevel - 1;
                nextXp = temp.totalXP;
                break;
            }
        }
        return r;
    } 
    
    /// <summary>
    /// Reads the last row of the sorted list, which is the row with the largest totalXP.
    /// </summary>
    public int GetLegendMaxLevel() {
        return this.pointList[this.pointList.Count - 1].legendLevel;
    }
    
    public int GetLegenMaxPoint() {
        return this.pointList[this.pointList.Count - 1].totalXP;
    }

	public LegendPointInfo GetLegendPointInfo(int internalId) {
		if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
			return dicByUniqueId[internalId];
			
		return null;
	}

	public LegendPointInfo GetLegendPointInfo(string id) {
		if (datas.ContainsKey(id))
			return datas[id];
			
		return null;
	}
}
