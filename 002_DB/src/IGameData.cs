/// <summary>
/// A config entry known by its internal id and its text id.
/// </summary>
public interface IGameData
{
	int InternalID { get; }

	string ID { get; }

	string Name { get; }
}
