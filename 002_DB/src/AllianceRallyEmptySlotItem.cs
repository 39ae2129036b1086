using System;
using UnityEngine;
using UI;

/// <summary>
/// An open place in a rally, locked or unlocked. Join opens the march dialog to join that rally.
/// </summary>
public class AllianceRallyEmptySlotItem : MonoBehaviour
{
	public GameObject lockContent;
	public GameObject unlockContent;
	public UIButton joinBt;
	public Action onClickDelegate;
	long rally_id;

	public void SetData(long rally_id)
	{
		this.rally_id = rally_id;
	}

	public void Join()
	{
		UIManager.inst.OpenDlg("MarchAllocDlg_Dragon", new MarchAllocDlg.Parameter
		{
			marchType = MarchAllocDlg.MarchType.joinRally,
			isRally = true,
			rallyId = rally_id
		}, true, true, true);
		if (onClickDelegate != null)
		{
			onClickDelegate();
		}
	}

	public void Lock()
	{
		NGUITools.SetActive(lockContent, true);
		NGUITools.SetActive(unlockContent, false);
	}

	public void UnLock()
	{
		NGUITools.SetActive(lockContent, false);
		NGUITools.SetActive(unlockContent, true);
	}

	public void Refresh()
	{
		joinBt.isEnabled = rally_id != 0;
	}
}
