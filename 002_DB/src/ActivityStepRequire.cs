/*
 * Lists the requirement descriptions of the current time-limit round in a scrolling grid, one
 * cloned requireRender per requirement, and builds the list only on the first call.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivityStepRequire : MonoBehaviour {
    public Icon requireRender;
    public UIGrid grid;
    public UIScrollView scrollView;
    bool inited;

    
    public void UpdatUI(int mainInternalID)
    {
        if (inited)
        {
            return;
        }
        ClearGrid();
            // Requirements are fetched by the current round's sub id. An empty list leaves the
            // grid empty but still marks it built.
            List<ActivityRequirementInfo> requireInfos = ConfigManager.inst.DB_ActivityRequirement.GetCurrentRequirementInfo(ActivityManager.Intance.CurrentTimeLimitActivity.CurrentRound.ActivitySubID);
            for (int j = 0; j < requireInfos.Count; j++)
            {
                GameObject go = NGUITools.AddChild(grid.gameObject, requireRender.gameObject);
                go.SetActive(true);
                // Each icon gets no image, the description as its first text and an empty second
                // text.
                go.GetComponent<Icon>().FeedData(new IconData(null, new string[] { requireInfos[j].Description, string.Empty }));
            }

        grid.Reposition();
        // The reset is delayed 0.01 seconds so it follows the reposition above.
        Utils.ExecuteInSecs(0.01f, () => { scrollView.ResetPosition(); });
        inited = true;
    }

    void ClearGrid()
    {
        UIUtils.CleanGrid(grid);
    }
}
