using System.Collections.Generic;
using UI;

/// <summary>
/// The troop details of a battle report, for both sides.
/// </summary>
public class WarReportDetail : Popup
{
	/// <summary>
	/// Each side's members by name, each member's units by tier (see TroopDetail.SummarizeTroopDetail).
	/// </summary>
	public class Parameter : Popup.PopupParameter
	{
		public Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>> pattackertroopdetail;
		public Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>> pdefendertroopdetail;
	}
}
