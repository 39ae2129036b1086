/*
 * Slot row that switches between locked and unlocked content; Join sends reinforcements through
 * PVPSystem.ReinforceCurTile.
 */
using System;

using UnityEngine;

using I2.Loc;


public class AllianceFortressEmptySlotItem : MonoBehaviour
{
	public GameObject lockContent;
	public GameObject unlockContent;
	public UIButton joinBt;
	public Action onClickDelegate;
	int req_lev;

	public void SetData (string rally_id)
	{
	}

	public void Join ()
	{
		PVPSystem.inst.ReinforceCurTile ();
	}

	/// <summary>
	/// Lock and UnLock keep exactly one of the two content objects active.
	/// </summary>
	public void Lock ()
	{
		NGUITools.SetActive (lockContent, true);
		NGUITools.SetActive (unlockContent, false);
	}

	public void UnLock ()
	{
		NGUITools.SetActive (lockContent, false);
		NGUITools.SetActive (unlockContent, true);
	}

	public void Refresh ()
	{
	}

	public void OnLockClickHandler ()
	{
	}
}
