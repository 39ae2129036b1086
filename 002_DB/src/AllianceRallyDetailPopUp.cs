using UI;

/// <summary>
/// One rally's slots: the marches that joined it and the places still open, kept up to date by
/// AllianceRallySlotContainer, under the rally's header (AllianceRallyInfo: its leader, troops, time,
/// the reinforce or disband button).
/// </summary>
public class AllianceRallyDetailPopUp : Dialog
{
	public AllianceRallyInfo rallyInfo;
	public AllianceRallySlotContainer container;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		Parameter param = orgParam as Parameter;
		if (param != null)
		{
			rallyInfo.SetRally(param.rally_id);
			container.SetData(param.rally_id);
		}
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);
		rallyInfo.Clear();
		container.Clear();
	}

	public class Parameter : DialogParameter
	{
		public long rally_id;
	}
}
