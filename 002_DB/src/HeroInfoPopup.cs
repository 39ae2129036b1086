/*
 * Holds item name, description and slot widgets, and hides its own object when closed.
 */
using UnityEngine;
public class HeroInfoPopup : MonoBehaviour
{
	public UILabel itemName;
	public UILabel itemDescription;
	public ItemSlot_New itemSlot;

	public void Init(long itemId)
	{
	}

	public void ClosePopup()
	{
		this.gameObject.SetActive(false);
	}
}
