using UnityEngine;

/// <summary>
/// The mini map's view: its background, the kingdom's area on it, the marker of the chosen location
/// and the groups of markers that the HUD's toggles show and hide. World points are relative to the
/// centre of the kingdom area, whose scale is the kingdom's size: its X and Y run from -0.5 to 0.5
/// times that scale, top left at (-0.5, 0.5).
/// </summary>
public class MiniMapController : MonoBehaviour
{
	public GameObject Background;
	public GameObject KingdomArea;
	public GameObject Location;
	public GameObject Monsters;
	public GameObject Resources;
	public GameObject Wonders;
	public GameObject Alliance;

	/// <summary>
	/// The point of a tile of a kingdom on the mini map, for a kingdom area of that scale; the
	/// kingdom itself is not used, as the map shows one kingdom. E.g. the tile (512, 512) is the
	/// centre of the area.
	/// </summary>
	public static Vector2 ConvertKXYToWorldPoint(Coordinate location, Vector2 scale)
	{
		Vector3 pixel = PVPMapData.ConvertWorldCoordinateToPixelPosition(new WorldCoordinate(location.X, location.Y));
		float x = (pixel.x / PVPMapData.PixelsPerKingdom.x - 0.5f) * scale.x;
		float y = (pixel.y / PVPMapData.PixelsPerKingdom.y + 0.5f) * scale.y;
		return new Vector2(x, y);
	}

	/// <summary>
	/// Puts the location marker on the tile and shows it.
	/// </summary>
	public void MoveLocation(Coordinate location)
	{
		Vector3 scale = KingdomArea.transform.localScale;
		Vector2 point = ConvertKXYToWorldPoint(location, scale);
		Location.transform.localPosition = new Vector3(point.x, point.y, Location.transform.localPosition.z);
		Location.SetActive(true);
	}

	public void ShowMonsters()
	{
		Monsters.SetActive(true);
	}

	public void HideMonsters()
	{
		Monsters.SetActive(false);
	}

	public void ShowResources()
	{
		Resources.SetActive(true);
	}

	public void HideResources()
	{
		Resources.SetActive(false);
	}

	public void ShowWonders()
	{
		Wonders.SetActive(true);
	}

	public void HideWonders()
	{
		Wonders.SetActive(false);
	}

	public void ShowAlliance()
	{
		Alliance.SetActive(true);
	}

	public void HideAlliance()
	{
		Alliance.SetActive(false);
	}
}
