using System;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// The player's empire quests keyed by quest id. Claimed quests stay in the table but leave
	/// the lists.
	/// </summary>
	public class QuestDB : KeyedDB<long, QuestData2>
	{
		public event Action<long> onDataChanged;
		public event Action<long> onDataRemoved;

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

		protected override long KeyOf(object orgData)
		{
			return QuestData2.GetQuestId(orgData);
		}

		protected override bool Decode(QuestData2 quest, object orgData, long updateTime)
		{
			return quest.Decode(orgData, updateTime);
		}

		protected override void OnSet(long questId, QuestData2 quest, bool created)
		{
			if (onDataChanged != null)
				onDataChanged(questId);
		}

		protected override void OnRemoved(long questId, QuestData2 quest)
		{
			if (onDataRemoved != null)
				onDataRemoved(questId);
		}
	}
}
