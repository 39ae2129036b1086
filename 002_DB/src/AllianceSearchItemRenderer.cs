/*
 * AllianceSearchItemData is a flat model of one alliance row, filled either from a server
 * hashtable or from a cached AllianceData. AllianceSearchItemRenderer displays that model and,
 * when clicked, requests the alliance's details. On success it opens the join-and-apply dialog
 * with the alliance record read from DB_Alliance.
 */
using System.Collections;
using UnityEngine;
using DB;
using UI;

public class AllianceSearchItemData
{
    /// <summary>
    /// Key used by AllianceJoinDlg to drop duplicate rows and by the renderer to request details.
    /// </summary>
    public long allianceID;
    public int symbolCode;
    public string tag;
    public string name;
    public long power;
    public int memberCount;
    public int memberLimit;
    /// <summary>
    /// Holds a gift level, not points, once either Decode has run.
    /// </summary>
    public int giftLevel;
    public string language;
    public long powerLimit;
    public int level;
    public bool isPrivate;
    public string creatorName;
    public int creatorPortrait;

    public void Decode(object data)
    {
        Hashtable hashtable = data as Hashtable;
        DatabaseTools.UpdateData(hashtable, "alliance_id", ref allianceID);
        DatabaseTools.UpdateData(hashtable, "name", ref name);
        DatabaseTools.UpdateData(hashtable, "acronym", ref tag);
        DatabaseTools.UpdateData(hashtable, "language", ref language);
        DatabaseTools.UpdateData(hashtable, "symbol_code", ref symbolCode);
        DatabaseTools.UpdateData(hashtable, "power", ref power);
        DatabaseTools.UpdateData(hashtable, "member_count", ref memberCount);
        DatabaseTools.UpdateData(hashtable, "member_max", ref memberLimit);
        DatabaseTools.UpdateData(hashtable, "gift_points", ref giftLevel);
        // gift_points is first read into giftLevel and then replaced in place with the matching
        // level from the config table.
        giftLevel = ConfigManager.inst.DB_Gift_Level.GetLevelByPoints(giftLevel);
        DatabaseTools.UpdateData(hashtable, "power_limit", ref powerLimit);
        DatabaseTools.UpdateData(hashtable, "level", ref level);
        int privateValue = 0;
        DatabaseTools.UpdateData(hashtable, "is_private", ref privateValue);
        // The server sends privacy as an integer; only 1 counts as private.
        isPrivate = privateValue == 1;
        DatabaseTools.UpdateData(hashtable, "creator_name", ref creatorName);
        DatabaseTools.UpdateData(hashtable, "creator_portrait", ref creatorPortrait);
    }

    /// <summary>
    /// Unlike the hashtable version, this sets no creator portrait. The creator's name is looked up
    /// in the user table by creator id.
    /// </summary>
    public void Decode(AllianceData allianceData)
    {
        allianceID = allianceData.allianceId;
        name = allianceData.allianceName;
        tag = allianceData.allianceAcronym;
        language = allianceData.language;
        symbolCode = allianceData.allianceSymbolCode;
        power = allianceData.power;
        memberCount = allianceData.memberCount;
        memberLimit = allianceData.memberMax;
        // Gift points are cast to int before conversion to a level, matching the hashtable path.
        giftLevel = ConfigManager.inst.DB_Gift_Level.GetLevelByPoints((int)allianceData.giftPoints);
        powerLimit = allianceData.powerLimit;
        level = allianceData.allianceLevel;
        isPrivate = allianceData.isPirvate;
        UserData creatorInfo = DBManager.inst.DB_User.Get(allianceData.creatorId);
        creatorName = creatorInfo.userName;
    }
}

public class AllianceSearchItemRenderer : MonoBehaviour
{
    public AllianceSymbol m_AllianceSymbol;
    public UILabel m_AllianceName;
    public UILabel m_LeaderName;
    public UILabel m_AllianceMembers;
    public UILabel m_AlliancePower;
    public UILabel m_AllianceLanguage;
    public GameObject m_ApplyTip;

    private AllianceSearchItemData m_ItemData;

    public void SetData(AllianceSearchItemData itemData)
    {
        m_ItemData = itemData;
        UpdateUI();
    }

    public void OnItemClick()
    {
        Hashtable postData = new Hashtable();
        postData["alliance_id"] = m_ItemData.allianceID;

        MessageHub.inst.GetPortByAction("Alliance:getAllianceDetailInfo").SendRequest(postData,
            (bool ret, object data) =>
            {
                if (ret)
                {
                    AllianceJoinAndApplyDialog.Parameter parameter = new AllianceJoinAndApplyDialog.Parameter();
                    // The alliance record is read from DB_Alliance by id once the detail reply has
                    // arrived. If the request fails, no dialog opens.
                    parameter.allianceData = DBManager.inst.DB_Alliance.Get(m_ItemData.allianceID);
                    UIManager.inst.OpenDlg("Alliance/AllianceJoinAndApplyDialog",
                    parameter, true, true, true);
                }
            }, true);
    }

    public void UpdateUI()
    {
        m_AllianceSymbol.SetSymbols(m_ItemData.symbolCode);
        // For example, tag "ABC" and name "Wolves" show as "[ABC]Wolves".
        m_AllianceName.text = string.Format("[{0}]{1}", m_ItemData.tag, m_ItemData.name);
        m_AlliancePower.text = Utils.FormatThousands(m_ItemData.power.ToString());
        // Shown as count over limit, for example "12/50".
        m_AllianceMembers.text = m_ItemData.memberCount.ToString() + "/" + m_ItemData.memberLimit.ToString();
        m_AllianceLanguage.text = Language.Instance.GetLanguageName(m_ItemData.language);
        m_LeaderName.text = m_ItemData.creatorName;
        bool isApplied = DBManager.inst.DB_AllianceInviteApply.IsApplied(m_ItemData.allianceID);
        // The applied mark appears only for private alliances the player has already applied to.
        m_ApplyTip.SetActive(m_ItemData.isPrivate && isApplied);
    }

    /// <summary>
    /// 取得已申请标记状态
    /// </summary>
    public bool IsApplied
    {
        get
        {
            // Reflects the mark as set by the last UpdateUI, not a fresh database lookup.
            return m_ApplyTip.gameObject.activeSelf;
        }
    }

    public string AllianceName
    {
        get
        {
            // Read from the row model set by SetData, so this is valid only after SetData has run.
            return m_ItemData.name;
        }
    }

    /// <summary>
    /// 取得联盟语言类型
    /// </summary>
    public string AllianceLanguage
    {
        get
        {
            return m_ItemData.language;
        }
    }
}
