using System;
using UI;

/// <summary>
/// Consumes nothing itself: the rename popup takes the new name and uses the item; resultHandler is
/// never called.
/// </summary>
public class PlayerRenameUse : ItemBaseUse
{
	public PlayerRenameUse(int id, bool isShopItem = false) : base(id, isShopItem)
	{
	}

	protected override void CustomUse(Action<bool, object> resultHandler)
	{
		UIManager.inst.OpenPopup("PlayerProfileRenamePopup", new PlayerProfileRenamePopup.Parameter());
	}
}
