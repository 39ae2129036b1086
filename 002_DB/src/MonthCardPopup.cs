using DB;
using UI;
using UnityEngine;

/// <summary>
/// The dock's month card: while the card runs, the days it has left and the button that takes
/// today's reward (Player:monthCardRewards), off once it is taken today; without a running card, the
/// hint that one can be bought.
/// </summary>
public class MonthCardPopup : Popup
{
	private const int SECONDS_PER_DAY = 86400;

	public GameObject activeContent;
	public GameObject inactiveContent;
	public UILabel leftDaysLabel;
	public UIButton collectBtn;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		DBManager.inst.DB_MonthCard.onDataUpdated += OnDataUpdated;
		UpdateUI();
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		DBManager.inst.DB_MonthCard.onDataUpdated -= OnDataUpdated;
		base.OnHide(orgParam);
	}

	private void OnDataUpdated(long uid)
	{
		if (uid == PlayerData.inst.uid)
		{
			UpdateUI();
		}
	}

	/// <summary>
	/// A started day counts as a day left, e.g. 1.5 days left show 2.
	/// </summary>
	private void UpdateUI()
	{
		MonthCardData data = DBManager.inst.DB_MonthCard.Get(PlayerData.inst.uid);
		double left = data.expiration_date - NetServerTime.inst.UpdateTime;
		bool active = left > 0;
		activeContent.SetActive(active);
		inactiveContent.SetActive(!active);
		if (active)
		{
			leftDaysLabel.text = Mathf.CeilToInt((float)(left / SECONDS_PER_DAY)).ToString();
			collectBtn.isEnabled = !NetServerTime.inst.IsToday(data.last_award_time);
		}
	}

	public void OnCollectBtnPressed()
	{
		MessageHub.inst.GetPortByAction(PortType.Player_MONTHCARD_REWARDS).SendRequest(null, null, true);
	}

	public void OnCloseBtnPressed()
	{
		UIManager.inst.ClosePopup(ID);
	}
}
