using UnityEngine;

/// <summary>
/// The root of the city map view: the fixed buildings placed in the map (stronghold, walls, parade
/// ground, watchtower, dragon lair) and the building prefabs that the city spawns on its plots.
/// A tap on the map itself, not on a building, raises onCityMapClicked.
/// </summary>
public class CityMapPrefabs : MonoBehaviour
{
	public GameObject mStrongholdBuilding;
	public GameObject mWallBuilding;
	public GameObject mParadeGround;
	public GameObject mWatchTowerBuilding;
	public GameObject mDragonLairBuilding;

	public GameObject mFarmBuilding;
	public GameObject mLumberMillBuilding;
	public GameObject mMineBuilding;
	public GameObject mHouseBuilding;
	public GameObject mBarracksBuilding;
	public GameObject mStablesBuilding;
	public GameObject mRangeBuilding;
	public GameObject mSanctumBuilding;
	public GameObject mWorkshopBuilding;
	public GameObject mForgeBuilding;
	public GameObject mMarketplaceBuilding;
	public GameObject mStorehouseBuilding;
	public GameObject mHospitalBuilding;
	public GameObject mUniversityBuilding;
	public GameObject mEmbassyBuilding;
	public GameObject mWarRallyBuilding;
	public GameObject mFortressBuilding;
	public GameObject mMilitaryTentBuildng;
	public GameObject mWishWellBuilding;

	[Tooltip("Scale of the buildings on the urban plots")]
	public float urbanScale = 1f;

	[Tooltip("Seconds the camera takes to glide to a selected building")]
	public float focusBuildingTime = 0.3f;

	public System.Action onCityMapClicked;

	/// <summary>
	/// The rural block with that id, or null.
	/// </summary>
	public RuralBlock GetRuralBlock(int blockId)
	{
		foreach (RuralBlock block in GetComponentsInChildren<RuralBlock>(true))
		{
			if (block.blockId == blockId)
			{
				return block;
			}
		}
		return null;
	}

	void OnClick()
	{
		if (onCityMapClicked != null)
		{
			onCityMapClicked();
		}
	}
}
