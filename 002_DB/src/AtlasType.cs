/// <summary>
/// The atlas a city circle button takes its icon from.
/// </summary>
public enum AtlasType
{
	Gui_2,
}
