using UnityEngine;

/// <summary>
/// The player's dragon in the city: sits on the dragon lair's motion path object and holds the
/// dragon's model (DragonView) there.
/// </summary>
public class DragonCityAnimationController : MonoBehaviour
{
	private DragonView _dragonView;

	public DragonView DragonView
	{
		get
		{
			return _dragonView;
		}
	}

	/// <summary>
	/// Mounts the model of the player's dragon under root and starts its idle animation; a model
	/// of an earlier Init is released first.
	/// </summary>
	public void Init(Transform root)
	{
		Dispose();
		_dragonView = new DragonView();
		_dragonView.Mount(root);
		_dragonView.Load(DragonUtils.GetDragonViewData(PlayerData.inst.dragonData), false, true);
	}

	public void Dispose()
	{
		if (_dragonView != null)
		{
			_dragonView.Dispose();
			_dragonView = null;
		}
	}
}
