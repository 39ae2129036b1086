using System;
using UI;

/// <summary>
/// Consumes nothing itself: gems are spent in the wishing well, so the well's popup is opened;
/// resultHandler is never called.
/// </summary>
public class WishWellGemUse : ItemBaseUse
{
	public WishWellGemUse(int id, bool isShopItem = false) : base(id, isShopItem)
	{
	}

	protected override void CustomUse(Action<bool, object> resultHandler)
	{
		UIManager.inst.OpenPopup("WishWell/WishWellPopup", null);
	}
}
