using UnityEngine;
using UI;

/// <summary>
/// The items dialog ("ItemStore/ItemStoreDlg"): the player's items by category in its list panel,
/// and the colours that item rows give an owned count.
/// </summary>
public class ItemStore : Dialog
{
	/// <summary>Owned count of one or more.</summary>
	public static readonly Color NonZeroColor = Color.white;

	/// <summary>Owned count of none.</summary>
	public static readonly Color ZeroColor = Color.red;

	public ItemStoreDlg itemStoreDlg;

	/// <summary>
	/// The row template stays hidden; the list shows its copies.
	/// </summary>
	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);
		itemStoreDlg.groupPrefab.gameObject.SetActive(false);
	}

	/// <summary>
	/// The list builds its first tab on the first show; later shows keep the chosen tab, and the
	/// list rebuilds itself when the bag changed meanwhile.
	/// </summary>
	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		itemStoreDlg.Refresh();
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);
		itemStoreDlg.Dispose();
	}
}
