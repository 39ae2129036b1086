/*
 * Shows one rally slot row: a one-based number label and either the joined view or the empty view.
 * SetData hands the open callback on to the joined view, so the callback must be assigned before
 * SetData is called.
 */
using UnityEngine;
using System;

public class OpeningRallySlotItem : MonoBehaviour {

	public UILabel index;
	public OpeningRallyEmptySlotItem emtpyItem;
	public OpeningRallyJoinedSlotItem joinItem;
	public Action OnOpenCallBackDelegate;

	public void SetData(int index)
	{
		this.index.text = (index+1).ToString();
		// Only index 2, shown as slot 3, gets the empty view; every other index shows a joined
		// slot.
		if(index != 2)
		{
			NGUITools.SetActive(emtpyItem.gameObject,false);
			NGUITools.SetActive(joinItem.gameObject,true);
			joinItem.SetData(index);
			joinItem.OnOpenCallBackDelegate = OnOpenCallBackDelegate;
		}
		else
		{
			NGUITools.SetActive(emtpyItem.gameObject,true);
			NGUITools.SetActive(joinItem.gameObject,false);
		}


	}

	public void Clear()
	{
		NGUITools.SetActive(emtpyItem.gameObject,false);
		NGUITools.SetActive(joinItem.gameObject,false);
		joinItem.Clear();
	}

}
