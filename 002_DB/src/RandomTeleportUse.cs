using System;
using UI;

/// <summary>
/// Use handler for the random teleport: asks the player to confirm with the item's name and
/// description, then uses one item; the server moves the city.
/// </summary>
public class RandomTeleportUse : ItemBaseUse
{
	public RandomTeleportUse(int id, bool isShopItem = false) : base(id, isShopItem)
	{
	}

	/// <summary>
	/// No leaves the item unused and resultHandler uncalled.
	/// </summary>
	protected override void CustomUse(Action<bool, object> resultHandler)
	{
		MessageBoxWith2Buttons.Parameter confData = new MessageBoxWith2Buttons.Parameter();
		confData.title = Info.LocName;
		confData.content = Info.LocDescription;
		confData.yesCallback = () =>
		{
			DirectlyUse(resultHandler);
		};
		confData.noCallback = null;
		UIManager.inst.OpenPopup("MessageBoxWith2Buttons", confData);
	}
}
