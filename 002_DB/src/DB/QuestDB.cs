using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// The player's empire quests keyed by quest id. Claimed quests stay in the table but leave
	/// the lists.
	/// </summary>
	public class QuestDB
	{
		public event Action<long> onDataChanged;
		public event Action<long> onDataRemoved;

		Dictionary<long, QuestData2> _datas = new Dictionary<long, QuestData2>();

		public Dictionary<long, QuestData2> Datas
		{
			get { return _datas; }
		}

		/// <summary>
		/// The unclaimed quest marked as recommended, or null.
		/// </summary>
		public QuestData2 RecommendQuest
		{
			get
			{
				foreach (QuestData2 quest in _datas.Values)
				{
					if (quest.IsRecommend && quest.Status != QuestData2.STATUS_CLAIMED)
						return quest;
				}
				return null;
			}
		}

		/// <summary>
		/// The unclaimed quests other than the recommended one, by quest id.
		/// </summary>
		public List<QuestData2> CommonQuests
		{
			get
			{
				List<QuestData2> result = new List<QuestData2>();
				foreach (QuestData2 quest in _datas.Values)
				{
					if (!quest.IsRecommend && quest.Status != QuestData2.STATUS_CLAIMED)
						result.Add(quest);
				}
				result.Sort((a, b) => a.QuestID.CompareTo(b.QuestID));
				return result;
			}
		}

		public QuestData2 Get(long questId)
		{
			QuestData2 quest;
			_datas.TryGetValue(questId, out quest);
			return quest;
		}

		bool Update(object orgData, long updateTime)
		{
			long questId = QuestData2.GetQuestId(orgData);
			if (questId == 0)
				return false;
			QuestData2 quest;
			bool known = _datas.TryGetValue(questId, out quest);
			if (!known)
				quest = new QuestData2();
			if (!quest.Decode(orgData, updateTime))
				return false;
			if (!known)
				_datas.Add(questId, quest);
			if (onDataChanged != null)
				onDataChanged(questId);
			return true;
		}

		public void UpdateDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
				Update(list[i], updateTime);
		}

		/// <summary>
		/// Each entry is a row holding "quest_id".
		/// </summary>
		public void RemoveDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
			{
				long questId = QuestData2.GetQuestId(list[i]);
				QuestData2 quest;
				if (!_datas.TryGetValue(questId, out quest) || !quest.CheckUpdateTime(updateTime))
					continue;
				_datas.Remove(questId);
				if (onDataRemoved != null)
					onDataRemoved(questId);
			}
		}
	}
}
