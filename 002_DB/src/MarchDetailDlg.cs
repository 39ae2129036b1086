/*
 * Shows the legends and troops of one march as two grids of items drawn from pools. The first
 * OnShow initialises one pool per template. Every show first returns the previous items to their
 * pools, then reads the march from DB_March and writes the troop and legend totals. It then takes
 * one legend item per legend entry and one troop item per troop key, and fills each one. The grids
 * and scroll view are laid out again after each group. Closing returns all items to the pools.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NewHomeCity.DB;
using DB;
using UI;

public class MarchDetailDlg : Dialog
{

    public class Parameter : UI.Dialog.DialogParameter
    {
        public long marchId;
    }

    /// <summary>
    /// Orders legends by Level, highest first, then by Power, highest first, then by LegendID,
    /// highest first. When all three match it returns 1, not 0.
    /// </summary>
    public class LengendSortRule : IComparer<LegendData>
    {
        public int Compare(LegendData x, LegendData y)
        {
            if (x.Level > y.Level)
            {
                return -1;
            }
            else if (x.Level < y.Level)
            {
                return 1;
            }
            else if (x.Power > y.Power)
            {
                return -1;
            }
            else if (x.Power < y.Power)
            {
                return 1;
            }
            else if (x.LegendID > y.LegendID)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }
    }
    public UIGrid legendGrid;
    public UIGrid troopGrid;
    public UIScrollView scrollView;
    public GameObject legendItemTemplate;
    public GameObject troopItemTemplate;
    public UILabel troopTotalAmount;
    public UILabel legendTotalAmount;

    /// <summary>
    /// Set once the pools are initialised, so later shows reuse the same pools and templates.
    /// </summary>
    private bool m_Initialized = false;

    private int trooptotalamount = 0;
    private int trooptype = 0;

	private GameObjectPool m_LegendPool = new GameObjectPool();
	private GameObjectPool m_TroopPool = new GameObjectPool();
	

    int legendcount = 3;

    private List<LegendItem> lstMarchLegend = new List<LegendItem>();
    private List<MarchTroopItemUI> lstMarchTroop = new List<MarchTroopItemUI>();

    /// <summary>
    /// Each item is cleared and its GameObject handed back to its pool before the lists are
    /// emptied. The next OnShow takes those objects back out of the pools.
    /// </summary>
    private void Clear()
    {
        for (int i = 0; i < lstMarchLegend.Count; i++)
        {
            lstMarchLegend[i].Clear();
			m_LegendPool.Release(lstMarchLegend[i].gameObject);
        }

        for (int i = 0; i < lstMarchTroop.Count; i++)
        {
            lstMarchTroop[i].Clear();
			m_TroopPool.Release(lstMarchTroop[i].gameObject);
        }

        lstMarchLegend.Clear();
        lstMarchTroop.Clear();
    }

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        var parameter = orgParam as Parameter;

		if(!m_Initialized)
		{
			m_LegendPool.Initialize(legendItemTemplate, legendGrid.gameObject);
			m_TroopPool.Initialize(troopItemTemplate, troopGrid.gameObject);
			
			m_Initialized = true;
		}

        Clear();

        List<LegendData> lstMarchLegendCache = new List<LegendData>();
        lstMarchLegendCache.Clear();
        // Reset so that a march with null legends shows 0 and creates no legend items.
        legendcount = 0;

        MarchData data = DBManager.inst.DB_March.Get(parameter.marchId);
        trooptotalamount = data.troopsInfo.totalCount;
        if (data.legends != null)
        {
            legendcount = data.legends.Count;
        }
        trooptype = data.troopsInfo.troops.Count;

        troopTotalAmount.text = trooptotalamount.ToString();
        legendTotalAmount.text = legendcount.ToString();

        // Puts all legends on one line and splits the parent widget's width between them. For
        // example, a width of 600 with 3 legends gives a cell width of 200 (integer division). The
        // check keeps a march without legends from dividing by zero.
        if (legendcount > 0)
        {
            legendGrid.maxPerLine = legendcount;
            int widthAll = legendGrid.gameObject.GetComponentInParent<UIWidget>().width;
            legendGrid.cellWidth = widthAll / legendcount;
        }


		// Exactly one item is created per legend entry, so the fill loop below can index the list
		// with n.
		for (int i = 0; i < legendcount; ++i)
		{
			GameObject go = m_LegendPool.AddChild(legendGrid.gameObject);
			go.SetActive(true);
			LegendItem tempItem = go.GetComponent<LegendItem>();
			tempItem.Clear();
			tempItem.HideInfo();
			tempItem.HideContent();
			lstMarchLegend.Add(tempItem);
		}

        int n = 0;
        lstMarchLegendCache.Sort(new LengendSortRule());
        if (data.legends != null)
        {
            long legendId = 0;
            foreach (var item in data.legends)
            {
                // Each legend entry is parsed from its string form to an id. The entry goes to the
                // next item in list order, shown at 0.75 scale.
                legendId = int.Parse(item as string);
                LegendItem thelegend = lstMarchLegend[n++];
				thelegend.transform.localScale = new Vector3(0.75f,0.75f,1f);

                thelegend.SetData(legendId);
            }
        }

        legendGrid.Reposition();
        scrollView.ResetPosition();
        // One troop item per troop key. They are filled below in the dictionary's key order.
        for (int i = 0; i < trooptype; ++i)
        {
			GameObject go = m_TroopPool.AddChild(troopGrid.gameObject);
			go.SetActive(true);
            MarchTroopItemUI tempItem = go.GetComponent<MarchTroopItemUI>();
            lstMarchTroop.Add(tempItem);
        }

        n = 0;
        if (data != null)
        {
           if (data.troopsInfo.troops != null)
            {
                foreach (var tempid in data.troopsInfo.troops.Keys)
                {
                    Unit_StatisticsInfo info = ConfigManager.inst.DB_Unit_Statistics.GetData(tempid);
                    MarchTroopItemUI item = lstMarchTroop[n++];
                    // Every child of the item is switched on before SetTroopInfo fills it.
                    foreach (Transform element in item.transform)
                    {
                        element.gameObject.SetActive(true);
                    }
                    // The number shown is the Count of that troop entry, with the unit's
                    // statistics looked up by its key.
                    int troopamount = data.troopsInfo.troops[tempid].Count;
                    info = ConfigManager.inst.DB_Unit_Statistics.GetData(tempid);
                    item.SetTroopInfo(info, troopamount);
                }
            }
        }
        troopGrid.Reposition();
        scrollView.ResetPosition();
    }

    #region event
    /// <summary>
    /// The dialog is closed first; Clear then returns its items to the pools.
    /// </summary>
    public void OnCloseBtnClicked()
    {
        UIManager.inst.CloseDlg();
        Clear();
    }
    #endregion
}
