/// <summary>
/// A link to a rural block of the city.
/// </summary>
public class LPFocusBlock
{
	public int blockid;
}
