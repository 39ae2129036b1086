/// <summary>
/// The detail of a rally against the player's side that the hall of war opens as "DefenseDlg":
/// the same rally detail, whose AllianceRallyInfo tells defense from attack.
/// </summary>
public class PopupDefenseDlg : PopupRallyDlg
{
}
