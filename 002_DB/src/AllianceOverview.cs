/*
 * Popup summarising one alliance, whose id arrives in AllianceOverview.Parameter. OnOpen hides the
 * content and requests the alliance's detail info. When the reply arrives, it fills the labels and
 * symbol from the cached DB_Alliance record.
 */
using System.Collections;
using UnityEngine;
using UI;

public class AllianceOverview : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public long allianceId;
    }

    public UILabel m_AllianceNameLabel;
    public UILabel m_AlliancePowerLabel;
    public UILabel m_MemberCountLabel;
    public UILabel m_GiftLevelLabel;
    public UILabel m_HighlordNameLabel;
    public AllianceSymbol m_AllianceSymbol;
    public GameObject m_RootNode;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        var param = orgParam as AllianceOverview.Parameter;
        // Content stays hidden until the reply arrives and a cached record is found, so the labels
        // are not shown before they are filled.
        m_RootNode.SetActive(false);

        Hashtable postData = new Hashtable();
        postData["alliance_id"] = param.allianceId;

        MessageHub.inst.GetPortByAction("Alliance:getAllianceDetailInfo").SendRequest(postData, (bool ret, object data) =>
        {
            // The reply's ret and data are not read; the popup stays empty unless the alliance
            // record is present in DB_Alliance when the reply arrives.
            if (DB.DBManager.inst.DB_Alliance.Get(param.allianceId) == null)
                return;
            m_RootNode.SetActive(true);
            UpdateUI(param.allianceId);
        }, true);
    }

    private void UpdateUI(long allianceId)
    {
        DB.AllianceData allianceData = DB.DBManager.inst.DB_Alliance.Get(allianceId);
        // The name reads as (acronym) name and the members as count/max; the gift level is looked
        // up in config from giftPoints cast to int.
        m_AllianceNameLabel.text = string.Format("({0}) {1}", allianceData.allianceAcronym, allianceData.allianceName);
        m_AlliancePowerLabel.text = allianceData.power.ToString();
        m_MemberCountLabel.text = string.Format("{0}/{1}", allianceData.memberCount, allianceData.memberMax);
        int level = ConfigManager.inst.DB_Gift_Level.GetLevelByPoints((int)allianceData.giftPoints);
        m_GiftLevelLabel.text = level.ToString();
        DB.UserData ownerData = DB.DBManager.inst.DB_User.Get(allianceData.creatorId);
        // If the creator has no cached user record, the highlord label keeps its previous text.
        if (ownerData != null)
        {
            m_HighlordNameLabel.text = ownerData.userName;
        }
        m_AllianceSymbol.SetSymbols(allianceData.allianceSymbolCode);
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
