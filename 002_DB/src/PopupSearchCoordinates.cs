using UnityEngine;
using UI;

/// <summary>
/// The kingdom map's coordinate search: the player types a kingdom, X and Y and goes there. The
/// fields keep the last searched place; Init sets it to the player's city at each game start.
/// </summary>
public class PopupSearchCoordinates : Dialog
{
	public UIInput inputK;
	public UIInput inputX;
	public UIInput inputY;

	private static Coordinate _last;

	public static void Init()
	{
		_last = PlayerData.inst.playerCityData.cityLocation;
	}

	public override void OnShow(UIControler.UIParameter orgParam = null)
	{
		base.OnShow(orgParam);
		inputK.value = _last.K.ToString();
		inputX.value = _last.X.ToString();
		inputY.value = _last.Y.ToString();
	}

	/// <summary>
	/// A field that is not a number keeps the last searched value.
	/// </summary>
	public void OnGoPressed()
	{
		int k;
		int x;
		int y;
		if (!int.TryParse(inputK.value, out k))
		{
			k = _last.K;
		}
		if (!int.TryParse(inputX.value, out x))
		{
			x = _last.X;
		}
		if (!int.TryParse(inputY.value, out y))
		{
			y = _last.Y;
		}
		_last = new Coordinate(k, x, y);
		UIManager.inst.CloseDlg(null);
		PVPSystem.inst.Map.GotoLocation(_last, false);
	}
}
