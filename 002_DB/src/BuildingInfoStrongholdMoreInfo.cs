/*
 * Lists the stronghold's stats for levels 1 to 30, one row per level. Each show destroys the
 * earlier rows and rebuilds them, stacking downward from the template's position by its height.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

public class BuildingInfoStrongholdMoreInfo : UI.Popup
{
    public GameObject mBuildingStatsItemPrefab;

    private List<GameObject> items = new List<GameObject>();

    private void ToShow()
    {
        float ypos = mBuildingStatsItemPrefab.transform.localPosition.y;
        float offset = mBuildingStatsItemPrefab.GetComponent<UIWidget>().height;

        foreach (var item in items)
        {
            GameObject.Destroy(item);
        }
        items.Clear();

        for (int i = 1; i <= 30; i++)
        {
            var infoKey = "stronghold_" + i.ToString();
            // Each level from 1 to 30 must exist in the building config, since a missing one
            // leaves info null.
            BuildingInfo info = ConfigManager.inst.DB_Building.GetData(infoKey);

            GameObject go = Utils.DuplicateGOB(mBuildingStatsItemPrefab);

            go.SetActive(true);
            Utils.SetLPY(go, ypos);
            ypos -= offset;

            int urbanbonuses = (int)info.Benefit_Value_1;
            int ruralbonuses = (int)info.Benefit_Value_2;

            BuildInfoResourceStatItem item = go.GetComponent<BuildInfoResourceStatItem>();
            // The first benefit value, truncated to int, goes in as the name string, the second as
            // production, and the level as the third.
            item.SetDetails(urbanbonuses.ToString(), ruralbonuses, i);

            items.Add(go);
        }
    }

    public void OnBackBtnPressed()
    {
        UIManager.inst.CloseTopPopup();
    }

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        ToShow();
    }
}
