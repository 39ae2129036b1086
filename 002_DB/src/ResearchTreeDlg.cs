/// <summary>
/// The dialog of one research tree ("Research/ResearchTreeDlg"), opened from the research hall and
/// from a tech's detail dialog.
/// </summary>
public class ResearchTreeDlg : UI.Dialog
{
	public class Parameter : UI.Dialog.DialogParameter
	{
		/// <summary>
		/// The tree shown, 1 to 4 (Tech.tree).
		/// </summary>
		public int tree;
		/// <summary>
		/// Reopening keeps the tree's last scroll position.
		/// </summary>
		public bool keepLastPositon;
	}
}
