/*
 * Home page for the player's own alliance, showing its emblem, name, level progress, counts and
 * announcement, plus an expandable newsfeed. ShowPage blanks the fields and requests fresh detail
 * info. When the reply arrives, it runs the caller's callback, fills the page from cached data and
 * starts listening for help changes. HidePage stops listening and hides the page. UpdatePage
 * rebuilds every field from DB_Alliance and config, and also runs on help changes and as the
 * announcement popup's callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UI;
using DB;

public class AllianceOverviewPage : MonoBehaviour
{
    public AllianceSymbol m_AllianceSymbol;
    public UILabel m_AllianceName;
    public UILabel m_AllianceLanguage;
    public UILabel m_AllianceLevel;
    public UILabel m_AllianceExpLabel;
    public UISlider m_AllianceExpSlider;
    public UILabel m_MemberCount;
    public UILabel m_Power;
    public UILabel m_HighlordName;
    public UILabel m_GiftLevel;

    public GameObject m_GiftBadge;
    public UILabel m_GiftLabel;

    public GameObject m_HelpBadge;
    public UILabel m_HelpLabel;

    public GameObject m_WarBadge;
    public UILabel m_WarLabel;

    public AllianceNewsfeed m_Newsfeed;
    public GameObject m_RightPanel;
    public UILabel m_AllianceNoticeLabel;
    public UIButton m_ChangeAnnouncementBtn;

    //显示联盟信息
    public void ShowPage(Action callback)
    {
        // An already visible page is left as is, so repeated calls send no second request.
        if (gameObject.activeSelf)
        {
            return;
        }
        gameObject.SetActive(true);

        // Fields are cleared first so values from an earlier showing do not appear while the
        // request is pending.
        UpdatePageWithDefault();
        m_Newsfeed.Hide();
        m_RightPanel.SetActive(true);

        Hashtable postData = new Hashtable();
        postData["alliance_id"] = PlayerData.inst.allianceId;
        MessageHub.inst.GetPortByAction("Alliance:getAllianceDetailInfo").SendRequest(postData, (bool ret, object data) =>
        {
            // All three steps share one try block, so an exception from callback skips the refresh
            // and the help subscription without surfacing.
            try
            {
                callback();
                UpdatePage();
                AllianceManager.Instance.onHelpChanged += OnHelpChanged;
            }
            catch (Exception)
            {
            }
        }, true);
    }

    public void HidePage()
    {
		// Removes the handler added in ShowPage's reply; the right panel is reset so the next
		// showing starts with the newsfeed collapsed.
		AllianceManager.Instance.onHelpChanged -= OnHelpChanged;
        gameObject.SetActive(false);
        m_Newsfeed.Hide();
        m_RightPanel.SetActive(true);
    }

    private void OnHelpChanged()
    {
        UpdatePage();
    }

    private void UpdatePageWithDefault()
    {
        m_AllianceSymbol.gameObject.SetActive(false);

        m_AllianceName.text = String.Empty;
        m_AllianceLanguage.text = string.Empty;
        m_AllianceLevel.text = string.Empty;
        m_Power.text = String.Empty;
        m_MemberCount.text = String.Empty;
        m_GiftLevel.text = String.Empty;
        m_AllianceExpLabel.text = String.Empty;
        m_AllianceExpSlider.value = 0;

        m_GiftBadge.SetActive(false);

        m_HighlordName.text = String.Empty;

        m_HelpBadge.SetActive(false);

        m_WarBadge.SetActive(false);
        m_WarLabel.text = String.Empty;

        m_AllianceNoticeLabel.text = String.Empty;
        m_ChangeAnnouncementBtn.enabled = true;
    }

    private void InternalUpdatePage()
    {
        DB.AllianceData allianceData = DB.DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
        if (allianceData != null)
        {
            m_AllianceSymbol.gameObject.SetActive(true);
            m_AllianceSymbol.SetSymbols(allianceData.allianceSymbolCode);

            m_AllianceName.text = String.Format("[{0}] {1}", allianceData.allianceAcronym, allianceData.allianceName);

            string abbr = Language.Instance.GetLanguageName(allianceData.language);
            m_AllianceLanguage.text = I2.Loc.ScriptLocalization.Get(abbr);
            m_AllianceLevel.text = allianceData.allianceLevel.ToString();

            m_Power.text = Utils.FormatThousands(allianceData.power.ToString());
            m_MemberCount.text = String.Format("{0}/{1}", allianceData.memberCount, allianceData.memberMax);

            int level = ConfigManager.inst.DB_Gift_Level.GetLevelByPoints((int)allianceData.giftPoints);
            m_GiftLevel.text = level.ToString();

            // Progress is measured within the current level. With Experience 1000 for level 3,
            // 2500 for level 4 and xp 1600, the label shows 600 / 1500 through FormatThousands and
            // the slider is set to 0.4.
            int lastExp = ConfigManager.inst.DB_Alliance_Level.GetDataByLevel(allianceData.allianceLevel).Experience;
            int currentExp = ConfigManager.inst.DB_Alliance_Level.GetDataByLevel(allianceData.allianceLevel + 1).Experience;
            int diffCurrentExp = currentExp - lastExp;
            int diffLocalExp = allianceData.xp - lastExp;
            m_AllianceExpLabel.text = string.Format("{0} / {1}", Utils.FormatThousands(diffLocalExp.ToString()),Utils.FormatThousands(diffCurrentExp.ToString()));
            m_AllianceExpSlider.value = (float)diffLocalExp / diffCurrentExp;

            // The gift badge counts every entry in DB_AllianceGift.
            int intGiftsCount = DBManager.inst.DB_AllianceGift.Values.Count;
            m_GiftBadge.SetActive(intGiftsCount > 0);
            m_GiftLabel.text = intGiftsCount.ToString();

            long owner_uid = allianceData.creatorId;
            DB.UserData ownerData = DBManager.inst.DB_User.Get(owner_uid);
            if (ownerData != null)
            {
                m_HighlordName.text = ownerData.userName;
            }
            else
            {
                D.warn("Bad user data.");
            }

            int helpCount = allianceData.helps.GetValidHelpCount();
            m_HelpBadge.SetActive(helpCount > 0);
            m_HelpLabel.text = helpCount.ToString();

            int warCount = GameEngine.Instance.marchSystem.allianceWarCount;
            m_WarBadge.SetActive(warCount > 0);
            m_WarLabel.text = warCount.ToString();

            m_AllianceNoticeLabel.text = allianceData.announcement;
            // Only members whose title ranks at general or above may edit the announcement; the
            // player's entry is looked up by uid in the member list.
            m_ChangeAnnouncementBtn.enabled = allianceData.members.Get(PlayerData.inst.uid).title >= DBDefine.AllianceMemberTitle.general;
        }
        else
        {
            D.warn("Bad alliance data.");
        }
    }

    /// <summary>
    /// Wraps InternalUpdatePage so that an exception from missing data leaves the page partly
    /// filled instead of propagating.
    /// </summary>
    public void UpdatePage()
    {
        try
        {
            InternalUpdatePage();
        }
        catch (Exception)
        { 
        }
    }

    public void OnExpandNewsfeed()
    {
        // The feed becomes visible only after its own request succeeds, while the right panel is
        // hidden at once.
        m_Newsfeed.Show();
        m_RightPanel.SetActive(false);
    }

    public void OnCollapseNewsfeed()
    {
        m_Newsfeed.Hide();
        m_RightPanel.SetActive(true);
    }

    public void OnChangeAnnoucementBtnClicked()
    {
        // UpdatePage is passed as the popup's change callback to refresh the page.
        UIManager.inst.OpenPopup("Alliance/AllianceChangePublicMessagePopup", new AllianceChangePublicMessagePopup.Parameter
        {
            publicMessageChangeCallBack = UpdatePage
        });
    }
}
