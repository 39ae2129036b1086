/*
 * Dialog that hosts the requirement and reward tabs. Show hands the tech level to the child tab's
 * Init. The ConstructionBuildingStats alias refers to ConstructionResearchDetailStats.
 */
using UnityEngine;
using ConstructionBuildingStats = ConstructionResearchDetailStats;

public class ResearchInfoDlg : UI.Dialog
{
	public GameObject requireGameObject;
	public GameObject rewardGameObject;

    public void Show(TechLevel techLevel)
    {
        // The tab must already exist under this dialog, because Init is called on the component
        // that is found.
        RequirementAndRewardTab tab = GetComponentInChildren<RequirementAndRewardTab>();
        tab.Init(techLevel);
    }

    /// <summary>
    /// The four city resource types map by name, and any other value becomes NONE.
    /// </summary>
    private ConstructionBuildingStats.Requirement ConvertCityDataResourceTypes(CityManager.ResourceTypes type)
    {
        switch (type)
        {
            case CityManager.ResourceTypes.FOOD:
                return ConstructionBuildingStats.Requirement.FOOD;
            case CityManager.ResourceTypes.ORE:
                return ConstructionBuildingStats.Requirement.ORE;
            case CityManager.ResourceTypes.SILVER:
                return ConstructionBuildingStats.Requirement.SILVER;
            case CityManager.ResourceTypes.WOOD:
                return ConstructionBuildingStats.Requirement.WOOD;
            default:
                return ConstructionBuildingStats.Requirement.NONE;
        }
    }
}
