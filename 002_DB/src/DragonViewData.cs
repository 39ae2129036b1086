/// <summary>
/// What a DragonView loads: the model prefab of the dragon's tendency and level.
/// </summary>
public class DragonViewData
{
	public string prefabPath;
}
