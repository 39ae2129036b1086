using UnityEngine;
using UI;

public partial class BarracksManager
{
	const string POWER_FLY_PATH = "Prefab/VFX/fx_power_fly";
	const float POWER_FLY_TIME = 1f;

	/// <summary>
	/// Flies the power effect from a building of the city to a HUD object on the UI camera (the
	/// player's power) in POWER_FLY_TIME seconds, then OnPowerSfxComplete puts it away. The effect
	/// object is made on the first shot and reused.
	/// </summary>
	void Shoot(Transform origin, Transform target)
	{
		if (flySfx == null)
		{
			flySfx = Utils.DuplicateGOB(AssetManager.Instance.HandyLoad(POWER_FLY_PATH, null) as GameObject, UIManager.inst.ui2DCamera.transform);
		}
		iTween.Stop(flySfx);
		flySfx.SetActive(true);
		flySfx.transform.localPosition = GetBeginPosition(origin);
		iTween.MoveTo(flySfx, iTween.Hash("position", target.position, "time", POWER_FLY_TIME, "easetype", iTween.EaseType.linear));
		Utils.ExecuteInSecs(POWER_FLY_TIME, OnPowerSfxComplete);
	}
}
