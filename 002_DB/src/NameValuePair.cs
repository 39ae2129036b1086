/// <summary>
/// One row of a profile detail table: a localization key for the caption and the value as shown.
/// </summary>
public class NameValuePair
{
	public string nameKey;
	public string value;
}
