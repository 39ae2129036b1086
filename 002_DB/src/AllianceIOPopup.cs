/*
 * Mail popup that passes the "data" hashtable from its parameter to the AllianceInfo component and
 * shows the mail body; both are refilled on every OnShow.
 */
using System.Collections;
using UnityEngine;
using UI;

public class AllianceIOPopup : BaseReportPopup
{
    public AllianceInfo ai;
    public UILabel content;

    void Init()
    {
        Hashtable allianceInfo = param.hashtable["data"] as Hashtable;
        ai.FeedData<AllianceInfoData>(allianceInfo);
        content.text = param.mail.GetBodyString();
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Init();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }
}
