/// <summary>
/// A link to a button of the public HUD, by LinkerHub's button names.
/// </summary>
public class LPFocusButton
{
	public string buttonName;
}
