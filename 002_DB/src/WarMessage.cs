using System.Collections;
using UI;

/// <summary>
/// A battle or scout report (PVP battle, PVP scout, PVE battle). The report lists show its
/// target's coordinates.
/// </summary>
public class WarMessage : AbstractMailEntry
{
	/// <summary>
	/// The target's location as "K:.. X:.. Y:..". A battle report keeps it in the defender's part
	/// of the body, a scout report in the body itself. Empty while the body has no location.
	/// </summary>
	public string Cordinate()
	{
		Hashtable location = body;
		if (location != null && location.ContainsKey("defender"))
			location = location["defender"] as Hashtable;
		if (location == null || !location.ContainsKey(Coordinate.Params.LOCATION_K))
			return string.Empty;
		Coordinate coordinate = new Coordinate(
			int.Parse(location[Coordinate.Params.LOCATION_K].ToString()),
			int.Parse(location[Coordinate.Params.LOCATION_X].ToString()),
			int.Parse(location[Coordinate.Params.LOCATION_Y].ToString()));
		return coordinate.ToString();
	}

	/// <summary>
	/// A PVP battle opens the battle report, a PVE battle the monster report, each read from the
	/// mail's record; a scout report opens none. The base marks the mail read.
	/// </summary>
	public override void Display()
	{
		if (type == MailType.MAIL_TYPE_PVP_BATTLE_REPORT)
			UIManager.inst.OpenPopup("Report/AllianceMailPopup", new BaseReportPopup.Parameter() { mail = this, hashtable = data });
		else if (type == MailType.MAIL_TYPE_PVE_BATTLE_REPORT)
			UIManager.inst.OpenPopup("Report/MonsterReportPopup", new BaseReportPopup.Parameter() { mail = this, hashtable = data });
		base.Display();
	}
}
