/// <summary>
/// A link to a dialog: its type, and its parameter as JSON of the named class (none when the
/// class is unknown).
/// </summary>
public class LPDialog
{
	public string dType;
	public string dParaClassName;
	public string dPara;
}
