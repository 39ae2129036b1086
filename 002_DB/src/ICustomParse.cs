/// <summary>
/// A config cell holding nested JSON (rewards, costs, requirements…), read by the row's own class.
/// </summary>
public interface ICustomParse
{
	void Parse(string content);
}
