using UI;

/// <summary>
/// The ranking of a time-limited event: the whole event's or the current round's.
/// </summary>
public class TimeLimitActivityRankPopup : Popup
{
	public class Parameter : Popup.PopupParameter
	{
		/// <summary>
		/// True for the current round's ranking, false for the whole event's.
		/// </summary>
		public bool isStepRank;
	}
}
