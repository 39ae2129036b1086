using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Asks a member whether to leave the alliance. Its owner adds and destroys it; the callback says
/// whether the player left.
/// </summary>
public class LeaveAllianceDlg : MonoBehaviour
{
	public UILabel m_AllianceName;

	private DB.AllianceData m_AllianceData;
	private Action<bool> m_Callback;

	public void Show(DB.AllianceData allianceData, Action<bool> callback)
	{
		m_AllianceData = allianceData;
		m_Callback = callback;
		m_AllianceName.text = string.Format("[{0}] {1}", allianceData.allianceAcronym, allianceData.allianceName);
		gameObject.SetActive(true);
	}

	/// <summary>
	/// The user row losing its alliance id on success tells the rest of the game (AllianceManager.onLeave).
	/// </summary>
	public void OnLeavePressed()
	{
		Hashtable postData = new Hashtable();
		postData["alliance_id"] = m_AllianceData.allianceId;
		MessageHub.inst.GetPortByAction(PortType.ALLIANCE_LEAVE_ALLIANCE).SendRequest(postData, (bool ret, object data) =>
		{
			Done(ret);
		}, true);
	}

	public void OnCancelPressed()
	{
		Done(false);
	}

	private void Done(bool leftAlliance)
	{
		Action<bool> callback = m_Callback;
		m_Callback = null;
		if (callback != null)
		{
			callback(leftAlliance);
		}
	}
}
