using UnityEngine;

/// <summary>
/// Base of the small popups that PopupManager opens by path, outside UIManager's popup stack. Close
/// takes the popup down; OnClosePopup is the hook for what a popup clears on its way out.
/// </summary>
public class PopupBase : MonoBehaviour
{
	/// <summary>
	/// Runs OnClosePopup, then lets PopupManager forget and destroy the popup.
	/// </summary>
	public void Close()
	{
		OnClosePopup();
		PopupManager.Instance.Remove(this);
		Destroy(gameObject);
	}

	public virtual void OnClosePopup()
	{
	}
}
