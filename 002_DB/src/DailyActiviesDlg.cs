using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

/// <summary>
/// The tavern's daily activities: the player's score of the day, which the dialog asks the server
/// for as it opens (Quest:loadDailyQuest answers it as "score"), on a bar up to the top reward
/// tier's score, and a chest a reward tier (daily_reward) showing its score and its first item, the
/// count scaled by the stronghold level's factor (stronghold_level_ratio). A chest that the score
/// has reached (daily_quest status ready) opens with its button (Quest:openDailyChest).
/// </summary>
public class DailyActiviesDlg : Dialog
{
	public UILabel scoreLabel;
	public UIProgressBar scoreBar;
	public Icon chestTemplate;
	public UIGrid grid;

	private long score;
	private List<Icon> chests = new List<Icon>();

	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);
		chestTemplate.gameObject.SetActive(false);
		MessageHub.inst.GetPortByAction(PortType.QUEST_LOAD_DAILY_QUESTS).SendRequest(null, OnAnswered, true);
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		ClearChests();
		base.OnClose(orgParam);
	}

	private void OnAnswered(bool ret, object data)
	{
		if (ret)
		{
			DB.DatabaseTools.UpdateData(data as Hashtable, "score", ref score);
			UpdateUI();
		}
	}

	private void OnOpenChest(int chestId)
	{
		MessageHub.inst.GetPortByAction(PortType.QUEST_OPEN_DAILY_CHEST).SendRequest(Utils.Hash("chest_id", chestId), OnAnswered, true);
	}

	private void UpdateUI()
	{
		ClearChests();
		ConfigDailyActivy config = ConfigManager.inst.DB_DailyActivy;
		scoreLabel.text = score + "/" + config.MaxPoint;
		scoreBar.value = config.MaxPoint > 0 ? Mathf.Clamp01((float)score / config.MaxPoint) : 0f;
		DailyRewardFactor factor = config.GetCurrentRewardFactor();
		List<DailyActiveRewardInfo> tiers = config.GetTotalRewardList();
		for (int i = 0; i < tiers.Count; i++)
		{
			DailyActiveRewardInfo tier = tiers[i];
			GameObject go = NGUITools.AddChild(grid.gameObject, chestTemplate.gameObject);
			go.SetActive(true);
			Icon chest = go.GetComponent<Icon>();
			ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(tier.RewardItem1);
			float count = tier.RewardItemValue1 * (factor != null ? factor.RewardItemFactor1 : 1f);
			chest.FeedData(new IconData(item.ImagePath, new string[] { tier.RequrieScore.ToString(), item.LocName, "X" + Mathf.RoundToInt(count) }));
			UIButton openBtn = go.GetComponentInChildren<UIButton>();
			openBtn.isEnabled = DB.DBManager.inst.DB_DailyActives.GetStatus(tier.internalId) == DB.DailyActiviesDB.STATUS_READY;
			int chestId = tier.internalId;
			EventDelegate.Add(openBtn.onClick, () => OnOpenChest(chestId));
			chests.Add(chest);
		}
		grid.Reposition();
	}

	private void ClearChests()
	{
		for (int i = 0; i < chests.Count; i++)
		{
			chests[i].gameObject.SetActive(false);
			chests[i].transform.parent = null;
			Destroy(chests[i].gameObject);
		}
		chests.Clear();
	}
}
