/*
 * Renders one alliance summary card from an AllianceInfoData whose fields all arrive as strings.
 * symbol_code and lord_portrait are parsed to ints, so a non-numeric value throws during Init. The
 * name shows as "(TAG) Name", members as "count/max", and the language label uses the key "id_"
 * plus the language code.
 */
using UnityEngine;

public class AllianceInfo : ComponentRenderBase
{
    public Icon lordinfo;
    public AllianceSymbol alliance;
    public UILabel alliancename;
    public UILabel power;
    public UILabel member;
    public UILabel language;
    public override void Init()
    {
        base.Init();
        var datainfo = data as AllianceInfoData;
        alliance.SetSymbols(int.Parse(datainfo.symbol_code));
        alliancename.text = string.Format("({0}) {1}", datainfo.acronym, datainfo.name);
        power.text = Utils.FormatThousands(datainfo.power);
        member.text = string.Format("{0}/{1}", datainfo.member_count, datainfo.member_max);
        lordinfo.FeedData(new IconData(DB.UserData.GetPortraitIconPath(int.Parse(datainfo.lord_portrait)), datainfo.lord_name));
        language.text = I2.Loc.ScriptLocalization.Get("id_" + datainfo.language);
    }
}

public class AllianceInfoData : IComponentData
{
    public string acronym;
    public string power;
    public string member_count;
    public string member_max;
    public string symbol_code;
    public string language;
    public string lord_name;
    public string lord_portrait;
    public string admin;
    public string name;
}
