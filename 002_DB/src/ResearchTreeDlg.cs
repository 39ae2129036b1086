using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The dialog of one research tree ("Research/ResearchTreeDlg"), opened from the research hall and
/// from a tech's detail dialog. It lists the tree's research lines, each with its name and the
/// player's rank of its levels; a tap on a line opens the detail of its next level to research.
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

	public UILabel title;
	public UIGrid grid;
	/// <summary>
	/// One line of the tree: a button with the labels "name" and "rank".
	/// </summary>
	public GameObject slotTemplate;

	private int tree = 1;

	public override void OnShow(UI.UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		// Shown again without a parameter (back from another dialog), it keeps its tree.
		Parameter param = orgParam as Parameter;
		if (param != null)
		{
			tree = param.tree;
		}
		UpdateUI();
	}

	private void UpdateUI()
	{
		title.text = I2.Loc.ScriptLocalization.Get(ResearchConst.RESEARCH_TREE_KEY_PREFIXS[tree - 1] + ResearchConst.TITLE_SUBFIX);
		UIUtils.CleanGrid(grid);
		foreach (Tech tech in ResearchManager.inst.TechsOfTree(tree).Values)
		{
			GameObject slot = NGUITools.AddChild(grid.gameObject, slotTemplate);
			slot.name = tech.ID;
			slot.SetActive(true);
			slot.transform.Find("name").GetComponent<UILabel>().text = tech.Name;
			slot.transform.Find("rank").GetComponent<UILabel>().text = ResearchManager.inst.Rank(tech) + "/" + ResearchManager.inst.GetTechSteps(tech);
			Tech line = tech;
			EventDelegate.Add(slot.GetComponent<UIButton>().onClick, () => OnTechClick(line));
		}
		grid.repositionNow = true;
	}

	/// <summary>
	/// Opens the detail of the line's first level not researched yet, or of its last level once all
	/// are done.
	/// </summary>
	private void OnTechClick(Tech tech)
	{
		List<TechLevel> levels = ResearchManager.inst.TechLevelList(tech.InternalID);
		TechLevel next = levels.Find(level => !level.IsCompleted) ?? levels[levels.Count - 1];
		UI.UIManager.inst.OpenDlg("Research/ResearchDetailDlg", new ResearchDetailDlg.Parameter { techLevelInternalID = next.InternalID }, true, true, true);
	}
}
