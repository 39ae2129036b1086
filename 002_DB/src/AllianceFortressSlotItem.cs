/*
 * Wraps one numbered fortress slot that shows either the joined-march row or the empty or locked
 * content. SetData switches to the joined view and hands the march to joinItem, copying
 * OnOpenCallBackDelegate at that moment, so the delegate must be assigned before SetData. Refresh
 * forwards to whichever child matches isEmpty.
 */
using System;
using UnityEngine;

public class AllianceFortressSlotItem : MonoBehaviour
{
    public UILabel index;
    public GameObject emptyContent;
    public GameObject joinedContent;
    public AllianceFortressEmptySlotItem emtpyItem;
    public AllianceFortressJoinedSlotItem joinItem;
    public System.Action OnOpenCallBackDelegate;
    bool isEmpty = true;
    public void SetData(int index, long march_id, string rally_id)
    {
        this.index.text = index.ToString();
        this.SetData(march_id, rally_id);
    }
    public void SetData(long march_id, string rally_id)
    {
        NGUITools.SetActive(emptyContent, false);
        NGUITools.SetActive(joinedContent, true);
        // The empty item also receives the rally id, even though its content is hidden.
        emtpyItem.SetData(rally_id);
        joinItem.SetData(march_id, rally_id);
        joinItem.OnOpenCallBackDelegate = OnOpenCallBackDelegate;
        isEmpty = false;
    }
    public void Empty(int index, long rally_id)
    {
        joinItem.isLock = false;
        NGUITools.SetActive(emptyContent, true);
        NGUITools.SetActive(joinedContent, false);
        this.index.text = index.ToString();
        emtpyItem.UnLock();
    }

    /// <summary>
    /// Only one branch runs, chosen by isEmpty, which SetData sets to false.
    /// </summary>
    public void Refresh()
    {
        if (!isEmpty)
        {
            joinItem.Refresh();
        }
        if (isEmpty)
        {
            emtpyItem.Refresh();
        }
    }

    public void Clear()
    {
        OnOpenCallBackDelegate = null;
        NGUITools.SetActive(emptyContent, false);
        NGUITools.SetActive(joinedContent, false);
        joinItem.Clear();
    }
    public void Lock(int index)
    {        
        NGUITools.SetActive(emptyContent, true);
        NGUITools.SetActive(joinedContent, false);
        this.index.text = index.ToString();
        emtpyItem.Lock();
    }
}
