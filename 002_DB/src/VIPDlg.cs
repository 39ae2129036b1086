using System.Collections.Generic;
using UnityEngine;
using UI;

/// <summary>
/// The VIP dialog ("VIP/VipBaseDlg"): the player's VIP level and points, one cell a VIP level (open
/// up to the player's level), and the benefits of the selected level, the player's own at first; its
/// buttons open the VIP items and the VIP point items.
/// </summary>
public class VIPDlg : Dialog
{
	public UILabel vipLevelLabel;
	public UILabel vipPointsLabel;
	public UILabel selectedLevelLabel;
	public VIPLevelUIEntry levelEntryPrefab;
	public UIGrid levelGrid;
	public VIPStatEntry statEntryPrefab;
	public UIGrid statGrid;

	private List<VIP_Level_Info> levels;
	private List<VIPLevelUIEntry> levelEntries = new List<VIPLevelUIEntry>();
	private List<VIPStatEntry> statEntries = new List<VIPStatEntry>();

	/// <summary>
	/// The level cells are made once a dialog; the templates stay hidden.
	/// </summary>
	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);
		levelEntryPrefab.gameObject.SetActive(false);
		statEntryPrefab.gameObject.SetActive(false);
		levels = ConfigManager.inst.DB_VIP_Level.GetLevels();
		for (int i = 0; i < levels.Count; i++)
		{
			GameObject go = NGUITools.AddChild(levelGrid.gameObject, levelEntryPrefab.gameObject);
			go.SetActive(true);
			VIPLevelUIEntry entry = go.GetComponent<VIPLevelUIEntry>();
			entry.parentDlg = this;
			entry.SetLevel(levels[i].Level);
			levelEntries.Add(entry);
		}
		levelGrid.Reposition();
	}

	/// <summary>
	/// Levels up to the player's are open; the player's level is selected again on each show.
	/// </summary>
	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		int playerLevel = PlayerData.inst.hostPlayer.VIPLevel;
		vipLevelLabel.text = playerLevel.ToString();
		vipPointsLabel.text = Utils.FormatThousands(PlayerData.inst.hostPlayer.VIPPoints.ToString());
		for (int i = 0; i < levels.Count; i++)
		{
			levelEntries[i].SetActiveState(levels[i].Level <= playerLevel);
		}
		OnClickLevelEntry(playerLevel);
	}

	/// <summary>
	/// Highlights the level's cell and lists that level's benefits; a level with no row lists none.
	/// </summary>
	public void OnClickLevelEntry(int level)
	{
		VIP_Level_Info selected = null;
		for (int i = 0; i < levels.Count; i++)
		{
			bool isSelected = levels[i].Level == level;
			levelEntries[i].SetHighlighted(isSelected);
			if (isSelected)
			{
				selected = levels[i];
			}
		}
		selectedLevelLabel.text = level.ToString();
		for (int i = 0; i < statEntries.Count; i++)
		{
			NGUITools.Destroy(statEntries[i].gameObject);
		}
		statEntries.Clear();
		if (selected != null)
		{
			List<Effect> effects = selected.Effects;
			for (int i = 0; i < effects.Count; i++)
			{
				GameObject go = NGUITools.AddChild(statGrid.gameObject, statEntryPrefab.gameObject);
				go.SetActive(true);
				VIPStatEntry entry = go.GetComponent<VIPStatEntry>();
				entry.SetData(effects[i]);
				statEntries.Add(entry);
			}
		}
		statGrid.Reposition();
	}

	/// <summary>
	/// The VIP items, which turn VIP on for a while.
	/// </summary>
	public void OnActivateVIPPressed()
	{
		UIManager.inst.OpenDlg("VIP/VIPItemsDlg", null, true, true, true);
	}

	/// <summary>
	/// The VIP point items, which raise the VIP level.
	/// </summary>
	public void OnAddVIPPointsPressed()
	{
		UIManager.inst.OpenDlg("VIP/VIPPointItemsDlg", null, true, true, true);
	}
}
