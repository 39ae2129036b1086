using System;
using System.Collections;
using System.Collections.Generic;
using DB;

/// <summary>
/// Watches the player's empire quests in the quest table: tells when one becomes ready to claim
/// (OnQuestCompleted) and when the recommended quest changes (OnRecommendQuestChanged, 0 for none),
/// and claims a quest's rewards from the server (OnQuestClaimed once the server agrees).
/// </summary>
public class QuestManager
{
	public event Action<long> OnQuestCompleted;
	public event Action<QuestRewardAgent> OnQuestClaimed;
	public event Action<long> OnRecommendQuestChanged;

	private Dictionary<long, int> _statuses = new Dictionary<long, int>();
	private long _recommendId;

	/// <summary>
	/// Takes the quests loaded so far as known, so that only later changes are told; calling it
	/// again starts over.
	/// </summary>
	public void Init()
	{
		QuestDB quests = DBManager.inst.DB_Quest;
		quests.onDataChanged -= OnQuestChanged;
		quests.onDataRemoved -= OnQuestRemoved;
		_statuses.Clear();
		foreach (KeyValuePair<long, QuestData2> pair in quests.Datas)
		{
			_statuses[pair.Key] = pair.Value.Status;
		}
		QuestData2 recommend = quests.RecommendQuest;
		_recommendId = recommend != null ? recommend.QuestID : 0;
		quests.onDataChanged += OnQuestChanged;
		quests.onDataRemoved += OnQuestRemoved;
	}

	/// <summary>
	/// Only a completed quest is claimed. The quest is marked claimed when the server agrees.
	/// </summary>
	public void ClaimQuest(long questId)
	{
		QuestData2 quest = DBManager.inst.DB_Quest.Get(questId);
		if (quest == null || quest.Status != QuestData2.STATUS_COMPLETED)
			return;
		QuestRewardAgent agent = new QuestRewardAgent(questId);
		Hashtable postData = Utils.Hash("uid", PlayerData.inst.uid, "quest_id", questId);
		MessageHub.inst.GetPortByAction(PortType.QUEST_CLAIM_EMPIRE).SendRequest(postData, (ret, data) =>
		{
			if (!ret)
				return;
			quest.Claim();
			_statuses[questId] = QuestData2.STATUS_CLAIMED;
			if (OnQuestClaimed != null)
				OnQuestClaimed(agent);
			CheckRecommendQuest();
		}, true);
	}

	/// <summary>
	/// A timer quest has ended (-1 when the caller does not name it): told as a completion.
	/// </summary>
	public void Public_AllianceQuestEnd(int questId)
	{
		if (OnQuestCompleted != null)
			OnQuestCompleted(questId);
	}

	private void OnQuestChanged(long questId)
	{
		QuestData2 quest = DBManager.inst.DB_Quest.Get(questId);
		if (quest == null)
			return;
		int oldStatus;
		bool known = _statuses.TryGetValue(questId, out oldStatus);
		_statuses[questId] = quest.Status;
		if (quest.Status == QuestData2.STATUS_COMPLETED && (!known || oldStatus != QuestData2.STATUS_COMPLETED))
		{
			if (OnQuestCompleted != null)
				OnQuestCompleted(questId);
		}
		CheckRecommendQuest();
	}

	private void OnQuestRemoved(long questId)
	{
		_statuses.Remove(questId);
		CheckRecommendQuest();
	}

	private void CheckRecommendQuest()
	{
		QuestData2 recommend = DBManager.inst.DB_Quest.RecommendQuest;
		long recommendId = recommend != null ? recommend.QuestID : 0;
		if (recommendId == _recommendId)
			return;
		_recommendId = recommendId;
		if (OnRecommendQuestChanged != null)
			OnRecommendQuestChanged(recommendId);
	}
}
