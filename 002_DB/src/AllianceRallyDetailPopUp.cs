using UI;

/// <summary>
/// One rally's slots: the marches that joined it and the places still open, kept up to date by
/// AllianceRallySlotContainer.
/// </summary>
public class AllianceRallyDetailPopUp : Dialog
{
	public AllianceRallySlotContainer container;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		Parameter param = orgParam as Parameter;
		if (param != null)
		{
			container.SetData(param.rally_id);
		}
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);
		container.Clear();
	}

	public class Parameter : DialogParameter
	{
		public long rally_id;
	}
}
