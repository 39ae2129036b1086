using UI;

/// <summary>
/// The dialog that renames the city (the stronghold info's rename button): its RenameCity part is
/// filled when the dialog opens.
/// </summary>
public class CityInfoRename : Dialog
{
	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);
		GetComponent<RenameCity>().SetDetails();
	}
}
