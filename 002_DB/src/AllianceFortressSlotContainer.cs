/*
 * Builds a scrollable table of slot rows for one fortress, one row per march id from
 * AllianceBuildUtils.GetSlotData. Each row is copied from a prefab and destroyed again on the next
 * SetData or Clear. Viewers from the fortress's own alliance see all rows. They also get a
 * trailing empty row when the list is empty or the first march belongs to their alliance. Other
 * viewers see the rows only when the first march belongs to their alliance. Rows call back when
 * opened so the table can be laid out again.
 */
using UnityEngine;
using System.Collections.Generic;
using DB;

public class AllianceFortressSlotContainer : MonoBehaviour
{
    public AllianceFortressSlotItem itemPrefab;
    public UIScrollView scroll;
    public UITable tabel;

    private DB.AllianceFortressData afd;
    List<AllianceFortressSlotItem> items = new List<AllianceFortressSlotItem>();
    Queue<AllianceFortressSlotItem> emptyItems = new Queue<AllianceFortressSlotItem>();
	public void SetData(DB.AllianceFortressData afd)
    {
        this.afd = afd;        
        // Destroys the previous fortress's rows before building new ones.
        Clear();
        if (IsMyFortress())
        {
            List<long> datas = AllianceBuildUtils.GetSlotData(afd);
            int count = 0;
            for (int i = 0; i < datas.Count; ++i)
            {
                // Rows are numbered from 1 and the empty row takes the next number; e.g. two
                // marches give rows 1 and 2 and an empty row 3.
                count++;
                AllianceFortressSlotItem itemScript = GetItem();
                itemScript.OnOpenCallBackDelegate = OnOpenHandler;
                itemScript.SetData(count, datas[i], afd.State);
                items.Add(itemScript);
            }
            bool isShowEmpty = false;
            if(datas.Count > 0)
            {
                // Whether the garrison belongs to the viewer's alliance is judged by the first
                // march only.
                DB.MarchData marchData = DBManager.inst.DB_March.Get(datas[0]);
                if(marchData.ownerAllianceId == PlayerData.inst.allianceId)
                {
                    isShowEmpty = true;
                }
            }
            else
            {
                isShowEmpty = true;
            }
            if(isShowEmpty)
            {
                count++;
                AllianceFortressSlotItem itemScript = GetItem();
                itemScript.Empty(count, 0);
                items.Add(itemScript);
                emptyItems.Enqueue(itemScript);
            }
        }
        else
        {
            List<long> datas = AllianceBuildUtils.GetSlotData(afd);
            if (datas.Count == 0)
            {
                // With no marches, it returns before the table reposition, leaving the table empty
                // after Clear.
                return;
            }
            DB.MarchData marchData = DBManager.inst.DB_March.Get(datas[0]);
            if (marchData.ownerAllianceId == PlayerData.inst.allianceId)
            {
                int count = 0;
                for (int i = 0; i < datas.Count; ++i)
                {
                    count++;
                    AllianceFortressSlotItem itemScript = GetItem();
                    itemScript.OnOpenCallBackDelegate = OnOpenHandler;
                    itemScript.SetData(count, datas[i], afd.State);
                    items.Add(itemScript);
                }
            }    
        }
        tabel.Reposition();
        // The scroll reset is deferred by 0.01 seconds, after the Reposition call above.
        Utils.ExecuteInSecs(0.01f, () =>{
                    scroll.ResetPosition();
            }
        );
    }

    private bool IsMyFortress()
    {
        return PlayerData.inst.allianceId == afd.allianceId;
    }

    /// <summary>
    /// When the fortress has no owning alliance (id 0), falls back to the alliance the fortress
    /// record belongs to.
    /// </summary>
    private bool IsMyOwnedFortress()
    {
        if (afd.OwnerAllianceID == 0)
            return IsMyFortress();
        return PlayerData.inst.allianceId == afd.OwnerAllianceID;
    }

    private void AddEventHandler()
    {
        Oscillator.Instance.secondEvent += RefreshUI;
    }

    private void OnMarchDataChanged(long rally_id)
    {
        
    }

    /// <summary>
    /// Per-second tick that has every row refresh itself.
    /// </summary>
    private void RefreshUI(int time)
    {
        for (int i = 0; i < items.Count;++i )
        {
            items[i].Refresh();
        }
    }

    private void RemoveEventHandler()
    {
        Oscillator.Instance.secondEvent -= RefreshUI;
    }

    private void OnOpenHandler()
    {
        // Lays the table out again right away after a row has been opened.
        tabel.repositionNow = true;
        tabel.Reposition();
    }

    private AllianceFortressSlotItem GetEmptyItem()
    {
        if(emptyItems.Count > 0)
        {
            return emptyItems.Dequeue();
        }
        return null;
    }

    private AllianceFortressSlotItem GetItem()
    {
        // Each row is a fresh, active copy of the prefab, parented under the table.
        GameObject itemGO = Utils.DuplicateGOB(itemPrefab.gameObject, tabel.transform);
        AllianceFortressSlotItem itemScript = itemGO.GetComponent<AllianceFortressSlotItem>();
        NGUITools.SetActive(itemGO, true);
        return itemScript;
    }
    public void Clear()
    {
        // Each row's own Clear runs before its GameObject is removed.
        for (int i = 0; i < items.Count;++i )
        {
            items[i].Clear();
            NGUITools.SetActive(items[i].gameObject, false);
            items[i].transform.parent = this.transform;
            // Deactivates the row, moves it under this container and destroys its GameObject.
            Object.Destroy(items[i].gameObject);
        }
        items.Clear();
    }
}
