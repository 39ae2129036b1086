/// <summary>
/// A link to any active object, by its name.
/// </summary>
public class LPFocusGeneric
{
	public string targetName;
}
