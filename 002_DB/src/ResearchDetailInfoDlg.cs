/*
 * Shows one research level's name, description, icon and rank. showAllBennifitInfo fills a stats
 * table with one row per level of the same tech, holding up to two effect values. The row whose
 * level equals the player's current rank is highlighted. OnInfoBtnPressed and OnBackBtnPressed
 * switch between the details page and the stats page.
 */
using UnityEngine;
using System.Collections.Generic;
using DB;
using UI;

public class ResearchDetailInfoDlg : UI.Dialog {
	public UILabel BigTitle;
	public UILabel DetailDescription;
	public UILabel StatsDescription;
	public UILabel Rank;
	public GameObject mDetailsPage;
	public GameObject mStatsPage;
	public GameObject benifitContent;
	public GameObject StatsRow;
	public GameObject[] BennifitTitles;
	public UITable listTable;
	public UITexture researchIcon;
	private TechLevel techLevel;

	public class UIParam : UI.Dialog.DialogParameter {
		public TechLevel techLevel;
	}

	public override void OnOpen (UIControler.UIParameter orgParam)
	{
		// orgParam must be a UIParam carrying a level.
		UIParam uiParam = orgParam as UIParam;
		techLevel = uiParam.techLevel;
		UpdateUI();
	}
	
	public void UpdateUI() {
		BigTitle.text = techLevel.Name;
		DetailDescription.text = techLevel.Desc;
		BuilderFactory.Instance.HandyBuild(researchIcon, techLevel.Tech.IconPath, null, true);
		// Shows the level itself, so level 3 of 10 reads "3/10", one more than the rank label in
		// ResearchDetailDlg.
		Rank.text = techLevel.Level+"/"+ResearchManager.inst.GetTechSteps(techLevel.Tech);
		showAllBennifitInfo();
	}

	public void OnCloseBtnClicked()
	{
		UIManager.inst.CloseDlg();
	}

	public void OnBackBtnPressed()
	{
		mDetailsPage.SetActive(true);
		mStatsPage.SetActive(false);
	}

	public void OnBackToDetailPressed()
	{
		UIManager.inst.BackToPreDlg();
	}

	public void OnInfoBtnPressed()
	{
		mDetailsPage.SetActive(false);
		mStatsPage.SetActive(true);
		showAllBennifitInfo();
	}

	/// <summary>
	/// Every effect writes into the same single component, so after the loop it shows the last
	/// effect.
	/// </summary>
	private void showBenifitInfo()
	{
		mDetailsPage.SetActive(true);
		mStatsPage.SetActive(false);
		
		foreach(Effect effect in techLevel.Effects)
		{
			ResearchBennifitContent content = benifitContent.GetComponent<ResearchBennifitContent>();
			if(techLevel.Tech.ID.Contains("research_troop_scout"))
			{
				content.SetContent(effect.Name, techLevel.Level.ToString(), Utils.XLAT(string.Format("research_troop_scout_{0}_description", techLevel.Level.ToString())), NGUIText.Alignment.Left);
			}else{
				content.SetContent(effect.Name, techLevel.Level.ToString(), effect.FormattedModifier, NGUIText.Alignment.Right);
			}
		}
	}

	private void showAllBennifitInfo()
	{
		StatsDescription.text = techLevel.Desc;
		Transform table = listTable.transform;
		// Destroy is deferred to the end of the frame, so childCount stays stable while this loop
		// runs.
		for (int i = 0; i < table.childCount; ++i)
		{
			GameObject.Destroy(table.GetChild(i).gameObject);
		}
		// Up to two effect headers are shown. BennifitTitles needs at least two entries, because
		// both indices are touched even when there are fewer effects.
		for (int i = 0; i < 2; i++)
		{
			if (i < techLevel.Effects.Count)
			{
				BennifitTitles[i].SetActive(true);
				BennifitTitles[i].GetComponent<UILabel>().text = techLevel.Effects[i].Name;
			}
			else
			{
				BennifitTitles[i].SetActive(false);
			}
		}
		
		// The template row stays hidden; each clone is activated separately.
		StatsRow.SetActive(false);
		List<TechLevel> levels = ResearchManager.inst.TechLevelList(techLevel.Tech.InternalID);
		int bestLevelInLevels = ResearchManager.inst.Rank(techLevel.Tech);
		for (int i = 0; i < levels.Count; ++i)
		{
			TechLevel level = levels[i];
			GameObject row = GameObject.Instantiate(StatsRow) as GameObject;
			row.SetActive(true);
			row.transform.parent = table;
			row.transform.localScale = Vector3.one;
			row.transform.Find("Level").GetComponent<UILabel>().text = level.Level.ToString();
			
			// Columns Value_0 and Value_1 are filled from the level's first two effects, and a
			// missing effect leaves its cell blank.
			for (int j = 0; j < 2; ++j)
			{
				if (j < level.Effects.Count)
				{
					Effect effect = level.Effects[j];
					UILabel description = row.transform.Find("Value_" + j).GetComponent<UILabel>();
					if(level.Tech.ID.Contains("research_troop_scout"))
					{
						description.text = Utils.XLAT(string.Format("research_troop_scout_{0}_description", level.Level));
						description.alignment = NGUIText.Alignment.Left;
					}else{
						description.text = effect.FormattedModifier;
						description.alignment = NGUIText.Alignment.Right;
					}
				}
				else
				{
					row.transform.Find("Value_" + j).GetComponent<UILabel>().text = string.Empty;
				}
			}
			
			// Highlights the row whose level equals the tech's current rank, and clears the
			// highlight on every other row.
			if (level.Level == bestLevelInLevels)
			{
				row.transform.Find("CurrentItemBackGround").GetComponent<UISprite>().enabled = true;
			}
			else
			{
				row.transform.Find("CurrentItemBackGround").GetComponent<UISprite>().enabled = false;
			}
		}
		
		// Makes the table re-layout the newly added rows.
		table.GetComponent<UITable>().repositionNow = true;
	}
}
