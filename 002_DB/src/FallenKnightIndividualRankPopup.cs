/*
 * Shows past individual rankings of the fallen knight event and works the same way as the alliance
 * ranking popup. It reads "user_history" from the event history and creates rows with type 1.
 * OnShow initializes the row pool and then builds the list. Rows are tracked in itemDict and go
 * back to the pool on hide and before each rebuild. An empty or unparsable history shows the
 * no-rank tip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;
using DB;

public class FallenKnightIndividualRankPopup : Popup
{
    public UIScrollView scrollView;
    public UITable table;
    public GameObject itemPrefab;
    public GameObject itemRoot;
    public UILabel noRankTipInfo;

    /// <summary>
    /// Rows now on screen, keyed by the time key with a counter appended; cleared together with the
    /// pool in ClearData.
    /// </summary>
    private Dictionary<string, FallenKnightRankListItemRenderer> itemDict = new Dictionary<string, FallenKnightRankListItemRenderer>();
    private GameObjectPool itemPool = new GameObjectPool();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // The pool is set up before ShowRankInfoList, because CreateItemRenderer takes its objects
        // from it.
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
        // Empties earlier rows first, so repeated shows do not stack duplicates.
        ClearData();

        ArrayList ranklist = new ArrayList();
        Hashtable history = ActivityManager.Intance.knightData.history;

        int i = 0;
        if (history != null && history.Count > 0)
        {
            // A missing key reads as null from the Hashtable, and that null is what the parser
            // receives.
            DatabaseTools.CheckAndParseOrgData(history["user_history"], out ranklist);
        }

        if (ranklist != null && ranklist.Count > 0)
        {
            IEnumerator r = ranklist.GetEnumerator();
            while (r.MoveNext())
            {
                Hashtable rh = r.Current as Hashtable;
                if (rh != null)
                {
                    // Each key of an entry is a time label, and its value is parsed into that
                    // period's rank list.
                    IEnumerator keys = rh.Keys.GetEnumerator();
                    while (keys.MoveNext())
                    {
                        string currentRankTime = keys.Current.ToString();
                        ArrayList listranks = new ArrayList();
                        DatabaseTools.CheckAndParseOrgData(rh[currentRankTime], out listranks);

                        if (listranks != null)
                        {
                            FallenKnightRankListItemRenderer rankItemRender = CreateItemRenderer(1, listranks, currentRankTime);
                            // The counter i is shared by all entries, so a time key repeated
                            // across entries still yields a distinct dictionary key, for example
                            // "t0" and "t1".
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
        // The row is taken from the pool and placed under the table so the table positions it.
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
        // Forces a table layout, resets the scroll view to its start, and toggles its object so
        // its enable handling runs again.
        table.repositionNow = true;
        table.Reposition();
        scrollView.ResetPosition();
        scrollView.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(true);
    }
}
