using UnityEngine;

/// <summary>
/// One block of the city's rural land. Its cover shows while the stronghold is below the level
/// that opens the block.
/// </summary>
public class RuralBlock : MonoBehaviour
{
	public int blockId;

	[Tooltip("Stronghold level that opens the block")]
	public int unlockLevel;

	public GameObject cover;

	public void Init()
	{
		CityManager.BuildingItem stronghold = CityManager.inst.mStronghold;
		int level = stronghold == null ? 0 : stronghold.mLevel;
		cover.SetActive(level < unlockLevel);
	}
}
