/// <summary>
/// The rally detail that the hall of war opens as "RallyDlg": AllianceRallyDetailPopUp, given the
/// rally under the name the hall of war uses.
/// </summary>
public class PopupRallyDlg : AllianceRallyDetailPopUp
{
	public new class Parameter : AllianceRallyDetailPopUp.Parameter
	{
		public long rallyId
		{
			get { return rally_id; }
			set { rally_id = value; }
		}
	}
}
