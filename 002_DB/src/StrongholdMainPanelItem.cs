using UnityEngine;

/// <summary>
/// City panel of the keep's info dialog: the city's name, its kingdom and its location (already
/// coloured by the caller).
/// </summary>
public class StrongholdMainPanelItem : MonoBehaviour
{
	public UILabel mCityName;
	public UILabel mKingdom;
	public UILabel mLocation;

	public void SetDetails(string cityName, string kingdom, string location)
	{
		mCityName.text = cityName;
		mKingdom.text = kingdom;
		mLocation.text = location;
	}
}
