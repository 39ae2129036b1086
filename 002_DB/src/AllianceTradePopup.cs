/*
 * Shows the result of an alliance trade mail. OnShow deserializes the mail's "data" entry into
 * ATData through a JSON round trip. Init then fills the sender icon with portrait, name and
 * coordinates, shows the mail body, and builds a reward list of resource amounts. The location
 * button moves the view to the sender's coordinates.
 */
using System.Collections.Generic;
using I2.Loc;
using UI;

/// <summary>
/// AllianceTradePopup Popup for showing team tread result
/// </summary>
public class AllianceTradePopup : BaseReportPopup
{
    /// <summary>
    /// Folder prefix joined with food_icon, wood_icon, ore_icon or silver_icon for each reward row.
    /// </summary>
    public const string iconpath = "Texture/BuildingConstruction/";
    ATData atd;
    public Icon ai;
    public UILabel content;
    public RewardItemComponent ric;

    void Init()
    {
        //Copy data from the cached info        
        string cord = "X:" + atd.x.ToString() + " Y:" + atd.y.ToString();
        // The coordinate label reads like X:12 Y:34 and is passed as the icon's second text after
        // the name.
        ai.FeedData(new IconData(DB.UserData.GetPortraitIconPath(atd.portrait), new string[] { atd.name, cord }));
        content.text = param.mail.GetBodyString();

        AnalyzeRewards();
    }

    void AnalyzeRewards()
    {
        List<IconData> lst = new List<IconData>();
        // When resource is present, four rows are built in the fixed order food, wood, ore,
        // silver. A missing key leaves resval at 0 from TryGetValue, so that row shows the
        // formatted zero after a plus sign. With no resource map, the component gets an empty
        // list.
        if (null != atd.resource)
        {
            IconData _data = null;
            long resval;
            string dispStr = "0";
            ///Food
            atd.resource.TryGetValue("food", out resval);
            dispStr = Utils.FormatShortThousands((int)resval);
            _data = new IconData(iconpath + "food_icon", new string[] { ScriptLocalization.Get("id_food", false), "+" + dispStr });
            lst.Add(_data);
            ///Wood
            atd.resource.TryGetValue("wood", out resval);
            dispStr = Utils.FormatShortThousands((int)resval);
            _data = new IconData(iconpath + "wood_icon", new string[] { ScriptLocalization.Get("id_wood", false), "+" + dispStr });
            lst.Add(_data);
            ///Ore
            atd.resource.TryGetValue("ore", out resval);
            dispStr = Utils.FormatShortThousands((int)resval);
            _data = new IconData(iconpath + "ore_icon", new string[] { ScriptLocalization.Get("id_ore", false), "+" + dispStr });
            lst.Add(_data);
            ///Silver ore
            atd.resource.TryGetValue("silver", out resval);            
            dispStr = Utils.FormatShortThousands((int)resval);
            _data = new IconData(iconpath + "silver_icon", new string[] { ScriptLocalization.Get("id_silver", false), "+" + dispStr });
            lst.Add(_data);
        }

        IconListComponentData _listData = new IconListComponentData(lst);
        ric.FeedData(_listData);
    }

    public void OnLocationCliked()
    {
        // Uses kingdom 1, since ATData carries only x and y.
        GoToTargetPlace(1, atd.x, atd.y);
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        ///Read the data
        string datastring = Utils.Object2Json(param.hashtable["data"]);        
        // The "data" entry is written to JSON and read back as ATData so that its fields bind by
        // name.
        atd = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<ATData>(datastring);        
        Init();        
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }


    /// <summary>
    /// Shape of the trade payload; resource maps names such as food to amounts.
    /// </summary>
    public class ATData
    {
        public int x;
        public int y;
        public int portrait;
        public string name;
        public Dictionary<string, long> resource;
    }

}
