/*
 * TierComponentData pairs a tier name with a Hashtable mapping unit ids to counts. Init shows the
 * tier in upper case and sorts the units by the Priority in DB_Unit_Statistics. It builds one
 * IconData per unit from its icon, translated name and count, and feeds them all to the
 * IconListComponent. Dispose also disposes the icon list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DB;

public class TierComponentData : IComponentData
{
    public string tier;
    public Hashtable list;

    public TierComponentData(string tier, Hashtable list)
    {
        this.tier = tier;
        this.list = list;
    }
    public TierComponentData() { }
}

public class TierListComponent : ComponentRenderBase
{
    public UILabel tierLabel;
    public IconListComponent iconList;

    public override void Init()
    {
        base.Init();
        var local = data as TierComponentData;
        tierLabel.text = local.tier.ToUpper();

        List<IconData> list = new List<IconData>();

        ArrayList keys = new ArrayList(local.list.Keys);

        List<SortedUnit> sortedUnits = new List<SortedUnit>();
        for(int i = 0; i < keys.Count; i++)
        {
            // The original key object is kept for the count lookup, because a Hashtable matches
            // keys by object equality. A boxed int key would not match its string form.
            sortedUnits.Add(new SortedUnit(keys[i].ToString(), keys[i]));
        }

        sortedUnits.Sort(new System.Comparison<SortedUnit>((x, y) => {
            var xInfo = ConfigManager.inst.DB_Unit_Statistics.GetData(x.ID);
            var yInfo = ConfigManager.inst.DB_Unit_Statistics.GetData(y.ID);
            return xInfo.Priority.CompareTo(yInfo.Priority);
        }));

        for (int i = 0; i < sortedUnits.Count; i++)
        {
            string key = sortedUnits[i].ID;
            var unitInfo = ConfigManager.inst.DB_Unit_Statistics.GetData(key);
            // Each icon's text pair is the translated unit name followed by the unit count.
            IconData item = new IconData(unitInfo.Troop_ICON, new string[] { Utils.XLAT(unitInfo.Troop_Name_LOC_ID), local.list[sortedUnits[i].Key].ToString() });
            list.Add(item);
        }

        iconList.FeedData(new IconListComponentData(list));

    }

    public override void Dispose()
    {
        base.Dispose();
        iconList.Dispose();
    }

    private class SortedUnit
    {
        public string ID;
        public object Key;
        public SortedUnit(string unitID, object key)
        {
            this.ID = unitID;
            this.Key = key;
        }
    }
}
