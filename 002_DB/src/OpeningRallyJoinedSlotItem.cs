using UnityEngine;

/// <summary>
/// A joined place of the opening's scripted rally. Its member is drawn in the view itself; a tap
/// opens or closes its details, and the container lays the slots out again since the height
/// changes.
/// </summary>
public class OpeningRallyJoinedSlotItem : MonoBehaviour
{
	public GameObject OpenContent;
	public System.Action OnOpenCallBackDelegate;

	private bool isOpen = false;

	/// <summary>
	/// Every place starts closed, whichever its index.
	/// </summary>
	public void SetData(int index)
	{
		isOpen = false;
		NGUITools.SetActive(OpenContent, false);
	}

	public void OnClickHandler()
	{
		isOpen = !isOpen;
		NGUITools.SetActive(OpenContent, isOpen);
		if (OnOpenCallBackDelegate != null)
		{
			OnOpenCallBackDelegate();
		}
	}

	public void Clear()
	{
		OnOpenCallBackDelegate = null;
	}
}
