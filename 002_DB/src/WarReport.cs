/// <summary>
/// A battle report as the mail body holds it: the report itself under "data".
/// </summary>
public class WarReport
{
	public WarReportContent data;
}
