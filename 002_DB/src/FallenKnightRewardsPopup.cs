/*
 * Lists ranking reward rows for the fallen knight event, filtered by which tab opened the popup.
 * OnShow reads selectedIndex from a Parameter, sets up the row pool and builds the rows from the
 * rank reward config. Each row is a FallenKnightRankRewardItemRenderer, and rows are returned to
 * the pool before every rebuild.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

public class FallenKnightRewardsPopup : Popup
{
    public UIScrollView scrollView;
    public UITable table;
    public GameObject itemPrefab;
    public GameObject itemRoot;

    /// <summary>
    /// The tab in use: 1 selects alliance rewards (Type 0), 2 selects individual rewards (Type 1),
    /// and any other value shows no rows.
    /// </summary>
    private int currentSelectedIndex = -1;
    private Dictionary<string, FallenKnightRankRewardItemRenderer> itemDict = new Dictionary<string, FallenKnightRankRewardItemRenderer>();
    private GameObjectPool itemPool = new GameObjectPool();

    public class Parameter : Popup.PopupParameter
    {
        public int selectedIndex;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        // If the parameter is not a Parameter, the index from a previous show stays in place.
        // OnHide resets it to -1, so such a show lists nothing.
        Parameter parameter = orgParam as Parameter;
        if (parameter != null)
        {
            currentSelectedIndex = parameter.selectedIndex;
        }

        itemPool.Initialize(itemPrefab, itemRoot);

        ShowRankRewardContent(currentSelectedIndex);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        currentSelectedIndex = -1;
    }

    private void ShowRankRewardContent(int currentSelectedIndex)
    {
        ClearData();

        List<FallenKnightRankRewardInfo> rankRewardInfoList = ConfigManager.inst.DB_FallenKnightRankReward.GetRankRewardList();
        for (int i = 0; i < rankRewardInfoList.Count; i++)
        {
            // && binds tighter than ||, so this reads as (tab 1 and Type 0) or (tab 2 and Type 1).
            if (currentSelectedIndex == 1 && rankRewardInfoList[i].Type == 0 ||
                currentSelectedIndex == 2 && rankRewardInfoList[i].Type == 1)
            {
                FallenKnightRankRewardItemRenderer item = CreateItemRenderer(rankRewardInfoList[i]);
                // Rows are keyed by config ID, so a repeated ID among matching entries makes Add
                // throw.
                itemDict.Add(rankRewardInfoList[i].ID, item);
            }
        }

        Reposition();
    }

    private void ClearData()
    {
        foreach (var item in itemDict)
        {
            GameObject obj = item.Value.gameObject;
            obj.SetActive(false);
            itemPool.Release(obj);
        }
        itemDict.Clear();

        // Rows are released to the pool and then the pool itself is cleared.
        itemPool.Clear();
    }

    private FallenKnightRankRewardItemRenderer CreateItemRenderer(FallenKnightRankRewardInfo info)
    {
        GameObject obj = itemPool.AddChild(table.gameObject);
        obj.SetActive(true);

        FallenKnightRankRewardItemRenderer renderer = obj.GetComponent<FallenKnightRankRewardItemRenderer>();
        renderer.SetData(info);

        return renderer;
    }

    private void Reposition()
    {
        // Lays out the table, moves the scroll view back to its start, and toggles it so its
        // enable handling runs again.
        table.repositionNow = true;
        table.Reposition();
        scrollView.ResetPosition();
        scrollView.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(true);
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID, null);
    }
}
