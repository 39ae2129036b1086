/*
 * Builds the reward display for a gather result. Dragon experience and light-power icons come
 * first when dragon_attr is present, followed by one icon per known item in rewards. The list is
 * fed to an IconListComponent inside a UITable, which is then repositioned.
 */
using Mail;
using System.Collections;

public class GatherItemComponent : ComponentRenderBase {

    public IconListComponent icons;
    public UITable table;
    //just get something
    public override void Init()
    {
        base.Init();
        // d is used without a null check, so data must be a GatherItemComponentData.
        GatherItemComponentData d = data as GatherItemComponentData;

        //define uiconlist ,treate them as element
        System.Collections.Generic.List<IconData> allData = new System.Collections.Generic.List<IconData>();
        // When present, dragon_attr must hold both "dragon_exp" and "light"; a missing key gives
        // null, and ToString then throws.
        if (d.dragon_attr != null)
        {
            // dragon_exp
            IconData dexp = new IconData("Texture/ItemIcons/item_dragon_exp", new string[] { d.dragon_attr["dragon_exp"].ToString(), I2.Loc.ScriptLocalization.Get("id_dragon_xp",false) });
            allData.Add(dexp);

            // light

            IconData light = new IconData("Texture/Dragon/icon_dragon_power_light", new string[] { d.dragon_attr["light"] .ToString()
                            , I2.Loc.ScriptLocalization.Get("id_dragon_light_power",false)});
            allData.Add(light);
        }

        if (d.rewards != null)
        {
            foreach (DictionaryEntry entry in d.rewards)
            {
                // Keys may be strings or numbers, since they pass through ToString before parsing;
                // ids with no item config are skipped. An entry of 1001 with value 5 gets the
                // label "X5".
                var itemInfo = ConfigManager.inst.DB_Items.GetItem(int.Parse(entry.Key.ToString()));
                if (itemInfo != null)
                {
                    IconData item = new IconData(itemInfo.ImagePath, new string[] { "X" + entry.Value.ToString(), itemInfo.LocName });
                    allData.Add(item);
                }
            }
        }

        icons.FeedData(new IconListComponentData(allData));
        // Repositions after feeding so the table layout matches the icons now filled.
        table.Reposition();
    }
}

public class GatherItemComponentData : IComponentData
{
    public Hashtable dragon_attr;
    public Hashtable rewards;

    public GatherItemComponentData(Hashtable dragon_attr,Hashtable rewards)
    {
        this.dragon_attr = dragon_attr;
        this.rewards = rewards;
    }
}
