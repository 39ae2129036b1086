/*
 * Mail popup for a change of alliance lord. OnShow turns the parameter's "data" entry into JSON,
 * deserializes it into TIData, and only then calls Init, which reads tid for the old and new lord
 * portraits and names. The content label receives the mail body.
 */
using UnityEngine;
using Pathfinding.Serialization.JsonFx;
using UI;

public class AllianceLordChangePopup : BaseReportPopup
{
    private TIData tid;
    public Icon oldlord;
    public Icon newlord;
    public UILabel content;

    void Init()
    {
        oldlord.FeedData(new IconData(DB.UserData.GetPortraitIconPath(tid.old_portrait), tid.old_name));
        newlord.FeedData(new IconData(DB.UserData.GetPortraitIconPath(tid.new_portrait), tid.new_name));
        content.text = param.mail.GetBodyString();
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        string jsonString = Utils.Object2Json(param.hashtable["data"]);
        tid = JsonReader.Deserialize<TIData>(jsonString);
        Init();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    public class TIData
    {
        public string old_name;
        public int old_portrait;
        public string new_name;
        public int new_portrait;
    }
}
