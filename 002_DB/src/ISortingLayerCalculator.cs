/// <summary>
/// Gives a map object's parts (tile sprites, banners, indicators) the sorting layer they draw in.
/// </summary>
public interface ISortingLayerCalculator
{
	int GetSortingLayerID();

	string GetSortingLayerName();
}
