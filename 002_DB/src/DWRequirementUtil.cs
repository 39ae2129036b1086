/*
 * Picks the UI prefab that shows a requirement of a given type, and converts city resource types
 * into requirement types. Paths come from a lazily built table, and each loaded prefab is cached
 * by type so it is loaded only once.
 */
using UnityEngine;
using System.Collections.Generic;

public class DWRequirementUtil {
	public static Dictionary<DWRequirement.RequirementType, string> prefabPathDic = null;

	public static Dictionary<DWRequirement.RequirementType, GameObject> prefabDic = new Dictionary<DWRequirement.RequirementType, GameObject>();
	/// <summary>
	/// A cache miss loads the prefab through AssetManager using PrefabPathDic and stores it. A type
	/// with no path entry, such as NONE, makes the path indexer throw KeyNotFoundException.
	/// </summary>
	public static GameObject GetRequirePrefab(DWRequirement.RequirementType type){
		GameObject prefab = null;

		prefabDic.TryGetValue(type, out prefab);

		if (prefab == null) {
			prefab = AssetManager.Instance.HandyLoad(PrefabPathDic[type]) as GameObject;
			prefabDic.Add(type, prefab);
		}

		return prefab;
	}

	/// <summary>
	/// The table is built on first read. All four resource types share one prefab path, so they all
	/// resolve to the same prefab asset.
	/// </summary>
	public static Dictionary<DWRequirement.RequirementType, string> PrefabPathDic {
		get {
			if(null == prefabPathDic) {
				prefabPathDic = new Dictionary<DWRequirement.RequirementType, string>();
				prefabPathDic.Add(DWRequirement.RequirementType.FOOD, "Prefab/GUI_Prefabs/Research/Requirement/ResourceRequirement");
				prefabPathDic.Add(DWRequirement.RequirementType.ORE, "Prefab/GUI_Prefabs/Research/Requirement/ResourceRequirement");
				prefabPathDic.Add(DWRequirement.RequirementType.SILVER, "Prefab/GUI_Prefabs/Research/Requirement/ResourceRequirement");
				prefabPathDic.Add(DWRequirement.RequirementType.WOOD, "Prefab/GUI_Prefabs/Research/Requirement/ResourceRequirement");
			}
			return prefabPathDic;
		}
	}

	/// <summary>
	/// Only the four resource types map by name. Any other source value becomes NONE, which has no
	/// prefab path in PrefabPathDic.
	/// </summary>
	public static DWRequirement.RequirementType ConvertCityDataResourceType(DB.CityResourceInfo.ResourceType sourceType) {
		switch(sourceType) {
		case DB.CityResourceInfo.ResourceType.FOOD:
			return DWRequirement.RequirementType.FOOD;
		case DB.CityResourceInfo.ResourceType.ORE:
			return DWRequirement.RequirementType.ORE;
		case DB.CityResourceInfo.ResourceType.SILVER:
			return DWRequirement.RequirementType.SILVER;
		case DB.CityResourceInfo.ResourceType.WOOD:
			return DWRequirement.RequirementType.WOOD;
		default:
			return DWRequirement.RequirementType.NONE;
		}
	}
}
