/*
 * Switches a tech level's panel between a requirement table and a reward table. Init must run
 * first: it stores the tech level, finds both tables by scene path, hooks the tab monitor's
 * selection callback and selects the first tab.
 */
using UnityEngine;

public class RequirementAndRewardTab : MonoBehaviour
{
    private PageTabsMonitor tab;
    private GameObject requirementContent;
    private GameObject rewardContent;
    private TechLevel techLevel;
    /// <summary>
    /// These flags make each tab's content build once per component. They are never reset.
    /// </summary>
    private bool requireInited = false;
    private bool rewardInited = false;
    public void Init(TechLevel techLevel)
    {
        this.techLevel = techLevel;
        requirementContent = GameObject.Find("TabContent1/Table");
        rewardContent = GameObject.Find("TabContent2/Table");

        // The tab hookup happens only on the first Init. A later Init swaps in the tech level and
        // tables but keeps content that was already built.
        if (tab == null) {
            tab = GetComponentInChildren<PageTabsMonitor>();
            tab.onTabSelected = OnTabSelected;
            tab.SetCurrentTab(0, true);
			
        }
    }

    void UpdateRequirementUI() {
        if(!requireInited) {
			DWRequirement require = new DWRequirement();

            foreach (var needResource in this.techLevel.Costs) {
                // Each cost key is converted. A resource type outside the four known ones becomes
                // NONE.
                require.AddRequire(DWRequirementUtil.ConvertCityDataResourceType(needResource.Key), needResource.Value);
            }

			// Setting repositionNow asks the NGUI table to lay out its children again.
			requirementContent.GetComponent<UITable>().repositionNow = true;
            requireInited = true;
        }
    }

	void UpdateRewardUI() {
        
    }

    /// <summary>
    /// Index 0 shows requirements, and any other index shows rewards.
    /// </summary>
    void OnTabSelected(int tabIndex) {
        if(tabIndex == 0) {
            requirementContent.SetActive(true);
            rewardContent.SetActive(false);
            UpdateRequirementUI();
        }
        else {
            requirementContent.SetActive(false);
            rewardContent.SetActive(true);
            UpdateRewardUI();
        }
    }
}
