using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// One empire quest of the player. Status 0 is in progress, 1 ready to claim, 2 claimed.
	/// "recommend" 1 marks the quest the quest list shows on top.
	/// </summary>
	public class QuestData2 : BaseData
	{
		public struct Params
		{
			public const string KEY = "quest";
			public const string QUEST_ID = "quest_id";
			public const string INTERNAL_ID = "internal_id";
			public const string STATUS = "status";
			public const string RECOMMEND = "recommend";
			public const string REWARDS = "rewards";
		}

		public const int STATUS_ACTIVE = 0;
		public const int STATUS_COMPLETED = 1;
		public const int STATUS_CLAIMED = 2;

		long _questId;
		int _internalId;
		int _status;
		int _recommend;
		Hashtable _rewardValues;
		QuestRewardAgent _agent;
		BasePresent _present;

		public long QuestID
		{
			get { return _questId; }
		}

		public int Status
		{
			get { return _status; }
		}

		public bool IsRecommend
		{
			get { return _recommend == 1; }
		}

		/// <summary>
		/// The row's "rewards": each reward's key (a resource or reward name, or an item's internal
		/// id) and its amount.
		/// </summary>
		public Hashtable RewardValues
		{
			get { return _rewardValues; }
		}

		/// <summary>
		/// Built on first access from the quest id.
		/// </summary>
		public List<QuestReward> Rewards
		{
			get
			{
				if (_agent == null)
					_agent = new QuestRewardAgent(_questId);
				return _agent.Rewards;
			}
		}

		/// <summary>
		/// The quest's row of the quest table, by its internal id; null when the table lacks it.
		/// </summary>
		public QuestInfo Info
		{
			get { return ConfigManager.inst.DB_Quest.GetData(_internalId); }
		}

		public BasePresent Present
		{
			get
			{
				if (_present == null)
					_present = BasePresent.Create(_internalId, _questId);
				return _present;
			}
		}

		/// <summary>
		/// Marks the quest claimed here at once; the server's answer confirms it later.
		/// </summary>
		public void Claim()
		{
			_status = STATUS_CLAIMED;
		}

		public bool Decode(object orgData, long updateTime)
		{
			Hashtable data;
			if (!CheckAndParseOrgData(orgData, out data) || !CheckAndResetUpdateTime(updateTime))
				return false;
			bool ret = false;
			ret |= DatabaseTools.UpdateData(data, Params.QUEST_ID, ref _questId);
			ret |= DatabaseTools.UpdateData(data, Params.INTERNAL_ID, ref _internalId);
			ret |= DatabaseTools.UpdateData(data, Params.STATUS, ref _status);
			ret |= DatabaseTools.UpdateData(data, Params.RECOMMEND, ref _recommend);
			ret |= DatabaseTools.UpdateData(data, Params.REWARDS, ref _rewardValues);
			return ret;
		}

		public static long GetQuestId(object orgData)
		{
			Hashtable data;
			long id = 0;
			if (CheckAndParseOrgData(orgData, out data))
				DatabaseTools.UpdateData(data, Params.QUEST_ID, ref id);
			return id;
		}
	}
}
