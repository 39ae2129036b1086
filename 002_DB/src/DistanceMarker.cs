using UnityEngine;

/// <summary>
/// On the kingdom map, how many tiles the view's centre is from the player's city; hidden while the
/// centre is on the city's tile.
/// </summary>
public class DistanceMarker : MonoBehaviour
{
	public UILabel distance;

	public void SetPosition(Vector3 target)
	{
		Coordinate center = PVPMapData.ConvertPixelPositionToTileKXY(target);
		Coordinate city = PlayerData.inst.playerCityData.cityLocation;
		int dx = city.X - center.X;
		int dy = city.Y - center.Y;
		bool away = center.K != city.K || dx != 0 || dy != 0;
		distance.gameObject.SetActive(away);
		if (away)
		{
			distance.text = Mathf.RoundToInt(Mathf.Sqrt(dx * dx + dy * dy)).ToString();
		}
	}
}
