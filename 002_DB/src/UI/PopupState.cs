namespace UI
{
	/// <summary>
	/// Where a popup is in its life, as UIControlerState.currentState gives it: SHOWING from its
	/// show until it starts hiding, HIDDEN before and after.
	/// </summary>
	public enum PopupState
	{
		HIDDEN,
		SHOWING
	}
}
