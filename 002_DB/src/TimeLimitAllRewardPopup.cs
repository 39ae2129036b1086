using UI;

/// <summary>
/// All rank rewards of a time-limited event: the whole event's or the current round's.
/// </summary>
public class TimeLimitAllRewardPopup : Popup
{
	public class Parameter : Popup.PopupParameter
	{
		/// <summary>
		/// True for the whole event's ranking rewards, false for the current round's.
		/// </summary>
		public bool isTotalReward;
		public string subTitleString;
	}
}
