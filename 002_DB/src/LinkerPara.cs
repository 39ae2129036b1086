/// <summary>
/// A link for LinkerHub.Distribute, as JSON: classname names the LP class, content is that
/// class's own JSON.
/// </summary>
public class LinkerPara
{
	public string classname;
	public string content;
}
