/*
 * Publishes the city HUD resource-clicked event with the resource type set on this button.
 */
using UnityEngine;

public class BuyResourcesButton : MonoBehaviour {

	public CityManager.ResourceTypes type;
	
	public void OnResourcesBtnClicked()
	{
		GameEngine.Instance.events.Publish_onCityHUDResourceClicked (type);
	}
}
