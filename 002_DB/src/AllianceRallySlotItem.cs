/*
 * One slot in a rally list that switches between an empty view and a joined view. SetData fills
 * the joined view and marks the slot as occupied. Empty and Lock show the empty view for a free or
 * locked slot. Refresh forwards to whichever child matches isEmpty. OnOpenCallBackDelegate must be
 * set before SetData, because it is copied to joinItem only at that point.
 */
using System;
using UnityEngine;

public class AllianceRallySlotItem : MonoBehaviour
{
    public UILabel index;
    public GameObject emptyContent;
    public GameObject joinedContent;
    public AllianceRallyEmptySlotItem emtpyItem;
    public AllianceRallyJoinedSlotItem joinItem;
    public Action OnOpenCallBackDelegate;
    private bool isEmpty = true;
    private int _req_lev;

    public void SetData(int index, long march_id, long rally_id)
    {
        this.index.text = index.ToString();
        SetData(march_id, rally_id);
    }

    public void SetData(long march_id, long rally_id)
    {
        NGUITools.SetActive(emptyContent, false);
        NGUITools.SetActive(joinedContent, true);
        emtpyItem.SetData(rally_id);
        joinItem.SetData(march_id, rally_id);
        joinItem.OnOpenCallBackDelegate = OnOpenCallBackDelegate;
        isEmpty = false;
    }

    /// <summary>
    /// Neither Empty nor Lock resets isEmpty, so once SetData has run, Refresh keeps going to
    /// joinItem.
    /// </summary>
    public void Empty(int index, long rally_id)
    {
        emtpyItem.SetData(rally_id);
        joinItem.rally_id = rally_id;
        joinItem.isLock = false;
        NGUITools.SetActive(emptyContent, true);
        NGUITools.SetActive(joinedContent, false);
        this.index.text = index.ToString();
        emtpyItem.UnLock();
    }

    public void Refresh()
    {
        if(!isEmpty)
        {
            joinItem.Refresh();
        }
        if(isEmpty)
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

    public void Lock(int index, long rally_id)
    {
        NGUITools.SetActive(emptyContent, true);
        NGUITools.SetActive(joinedContent, false);
        this.index.text = index.ToString();
        joinItem.rally_id = rally_id;
        emtpyItem.Lock();
    }
}
