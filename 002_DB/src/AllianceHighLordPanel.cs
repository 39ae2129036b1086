/*
 * Shows the alliance's high lord card with one member's name, power, city level and portrait, plus
 * an info button that hands the member to a caller's callback. While shown, it listens to the
 * once-per-second oscillator event and counts down the temporary high lord job. The countdown
 * appears only when the member holds the temporary leader title. SetDetails with null hides the
 * panel and stops the ticks; its return value tells the caller whether the card is shown.
 */
using UnityEngine;

public class AllianceHighLordPanel : MonoBehaviour
{
    public UILabel m_LordName;
    public UILabel m_LordPower;
    public UILabel m_LordLevel;
    public UIButton m_InfoButton;
    public UILabel m_CountDown;
    public UITexture m_Icon;

    private DB.AllianceMemberData m_Member;
    /// <summary>
    /// Job of class JOB_TEMP_HIGHLORD, looked up on each SetDetails with a member; OnSecond does
    /// nothing while it is null.
    /// </summary>
    private JobHandle m_Job;
    private System.Action<DB.AllianceMemberData> m_Callback;

    public bool SetDetails(DB.AllianceMemberData member, System.Action<DB.AllianceMemberData> callback)
    {
        m_Member = member;
        m_Callback = callback;
        bool ret = member != null;
        if(ret)
        {
            Show();

            DB.UserData userData = DB.DBManager.inst.DB_User.Get(member.uid);
            DB.CityData cityData = DB.DBManager.inst.DB_City.GetByUid(member.uid);
            m_LordName.text = userData.userName;
            m_LordPower.text = Utils.FormatThousands(userData.power.ToString());
            m_LordLevel.text = cityData.level.ToString();
            BuilderFactory.Instance.HandyBuild(m_Icon, userData.PortraitIconPath, null, true);

            // The info button is disabled on the player's own card.
            if (member.uid == GameEngine.Instance.PlayerData.uid)
                m_InfoButton.isEnabled = false;
            else
                m_InfoButton.isEnabled = true;

            m_Job = JobManager.Instance.GetSingleJobByClass(JobEvent.JOB_TEMP_HIGHLORD);
        }
        else
        {
            Hide();
        }
        return ret;
    }

    private void Show()
    {
        this.gameObject.SetActive(true);
        // Show and Hide pair activation with subscribing and unsubscribing OnSecond, so ticks stop
        // once the panel is hidden.
        Oscillator.Instance.secondEvent += OnSecond;
    }

    private void Hide()
    {
        this.gameObject.SetActive(false);
        Oscillator.Instance.secondEvent -= OnSecond;
    }

    private void OnSecond(int timestamp)
    {
        if (m_CountDown == null
            || m_Job == null)
            return;
        if(m_Member != null
            && m_Member.title == (int)AllianceManager.MemberTitle.temp_leader)
        {            
            int endTime = m_Job.EndTime();
            // Remaining seconds are clamped at zero: an end time of 1000 at timestamp 1030 gives
            // -30, shown as 0.
            int remain = endTime - timestamp;
            remain = remain > 0 ? remain : 0;
            m_CountDown.text = Utils.FormatTime(remain, isShowTotalHour: false);
        }
        else
        {
            // Any other title clears the countdown text.
            m_CountDown.text = string.Empty;
        }
    }

    public void OnInfoButtonClicked()
    {
        if (m_Callback != null)
            m_Callback.Invoke(m_Member);
    }
}
