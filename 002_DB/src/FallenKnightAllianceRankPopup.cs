/*
 * Shows past alliance rankings of the fallen knight event in a scrollable table. On show it
 * prepares a pool of row objects and reads the "alliance_history" entry of the event history. For
 * every time key in each history entry it adds one row, passing type 0 and the rank list parsed
 * for that key. Rows are tracked in itemDict so that ClearData can return them to the pool on hide
 * and before a rebuild. When no list comes out of the history, the no-rank tip is shown in place
 * of rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;
using DB;

public class FallenKnightAllianceRankPopup : Popup
{
    public UIScrollView scrollView;
    public UITable table;
    public GameObject itemPrefab;
    public GameObject itemRoot;
    public UILabel noRankTipInfo;

    /// <summary>
    /// Rows now on screen, keyed by the time key with a running counter appended; ClearData empties
    /// this along with the pool.
    /// </summary>
    private Dictionary<string, FallenKnightRankListItemRenderer> itemDict = new Dictionary<string, FallenKnightRankListItemRenderer>();
    private GameObjectPool itemPool = new GameObjectPool();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // The pool needs the prefab and root set before ShowRankInfoList requests rows from it.
        itemPool.Initialize(itemPrefab, itemRoot);

        ShowRankInfoList();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        ClearData();
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

    private void ShowRankInfoList()
    {
        // Releases rows left from an earlier show so they are not duplicated in the rebuild.
        ClearData();
        ArrayList ranklist = new ArrayList();
        Hashtable history = ActivityManager.Intance.knightData.history;

        int i = 0;
        if (history != null && history.Count > 0)
        {
            // A Hashtable returns null for a missing key, so a history without "alliance_history"
            // hands null to the parser.
            DatabaseTools.CheckAndParseOrgData(history["alliance_history"], out ranklist);
        }

        if (ranklist != null && ranklist.Count > 0)
        {
            IEnumerator r = ranklist.GetEnumerator();
            while (r.MoveNext())
            {
                Hashtable rh = r.Current as Hashtable;
                if (rh != null)
                {
                    IEnumerator keys = rh.Keys.GetEnumerator();

                    while (keys.MoveNext())
                    {
                        string currentRankTime = keys.Current.ToString();
                        ArrayList listranks = new ArrayList();
                        DatabaseTools.CheckAndParseOrgData(rh[currentRankTime], out listranks);

                        if (listranks != null)
                        {
                            FallenKnightRankListItemRenderer rankItemRender = CreateItemRenderer(0, listranks, currentRankTime);
                            // The counter i keeps running across all entries, so the same time key
                            // "t" arriving twice becomes "t0" and then "t1", and Dictionary.Add
                            // does not throw.
                            itemDict.Add(currentRankTime + i++, rankItemRender);
                        }
                    }
                }
            }
        }
        else 
        {
            noRankTipInfo.gameObject.SetActive(true);
        }

        Reposition();
    }

    private FallenKnightRankListItemRenderer CreateItemRenderer(int type, ArrayList rankList, string rankTime)
    {
        // The row is parented under the table's object so that Reposition lays it out with the
        // other rows.
        GameObject obj = itemPool.AddChild(table.gameObject);
        obj.SetActive(true);

        FallenKnightRankListItemRenderer renderer = obj.GetComponent<FallenKnightRankListItemRenderer>();
        renderer.SetData(type, rankList, rankTime);

        return renderer;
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

        itemPool.Clear();
    }

    private void Reposition()
    {
        // Makes the table lay out its rows and moves the scroll view back to its start, then
        // switches the scroll view's object off and on so Unity runs its disable and enable
        // handling again.
        table.repositionNow = true;
        table.Reposition();
        scrollView.ResetPosition();
        scrollView.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(true);
    }
}
