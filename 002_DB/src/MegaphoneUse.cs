using System;
using UI;

/// <summary>
/// Consumes nothing itself: a megaphone message is written in the chat, so the chat dialog is
/// opened; resultHandler is never called.
/// </summary>
public class MegaphoneUse : ItemBaseUse
{
	public MegaphoneUse(int id, bool isShopItem = false) : base(id, isShopItem)
	{
	}

	protected override void CustomUse(Action<bool, object> resultHandler)
	{
		UIManager.inst.OpenDlg("ChatDlg", null, true, true, true);
	}
}
