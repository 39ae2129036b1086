using UnityEngine;
using UI;

/// <summary>
/// Asks whether to cancel the running heal. Yes runs the callback given to Init and closes; No and
/// Close only close.
/// </summary>
public class CancelHealConfirmPopup : Popup
{
	System.Action onConfirm;

	public void Init(System.Action onConfirm)
	{
		this.onConfirm = onConfirm;
	}

	public void OnYes()
	{
		if (onConfirm != null)
		{
			onConfirm();
		}
		OnClose();
	}

	public void OnClose()
	{
		UIManager.inst.ClosePopup(ID, null);
	}
}
