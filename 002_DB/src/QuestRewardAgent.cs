using System;
using System.Collections;
using System.Collections.Generic;
using DB;

/// <summary>
/// The rewards of one quest, read on first use from the "rewards" of the quest's row in the quest
/// table: a key that is a number is an item's internal id, "exp" and the alliance keys are their
/// rewards, and any other key is a resource. A quest the table does not hold has no rewards.
/// </summary>
public class QuestRewardAgent
{
	private long _questId;
	private List<QuestReward> _rewards;

	public QuestRewardAgent(long questId)
	{
		_questId = questId;
	}

	/// <summary>
	/// Ordered by key, so that a quest lists its rewards the same way each time.
	/// </summary>
	public List<QuestReward> Rewards
	{
		get
		{
			if (_rewards == null)
			{
				_rewards = new List<QuestReward>();
				QuestData2 quest = DBManager.inst.DB_Quest.Get(_questId);
				if (quest != null && quest.RewardValues != null)
				{
					foreach (DictionaryEntry entry in quest.RewardValues)
					{
						_rewards.Add(CreateReward(entry.Key.ToString(), Convert.ToInt64(entry.Value)));
					}
					_rewards.Sort((a, b) => string.CompareOrdinal(a.Key, b.Key));
				}
			}
			return _rewards;
		}
	}

	public bool HadFoodReward()
	{
		return HadReward(QuestReward.FOOD);
	}

	public bool HadWoodReward()
	{
		return HadReward(QuestReward.WOOD);
	}

	public bool HadOreReward()
	{
		return HadReward(QuestReward.ORE);
	}

	public bool HadSilverReward()
	{
		return HadReward(QuestReward.SILVER);
	}

	private bool HadReward(string key)
	{
		List<QuestReward> rewards = Rewards;
		for (int i = 0; i < rewards.Count; i++)
		{
			if (rewards[i].Key == key && rewards[i].GetValue() > 0)
				return true;
		}
		return false;
	}

	private static QuestReward CreateReward(string key, long value)
	{
		int itemId;
		if (int.TryParse(key, out itemId))
			return new ConsumableReward(itemId, value);
		switch (key)
		{
			case ExperienceReward.KEY:
				return new ExperienceReward(value);
			case AllianceFundReward.KEY:
				return new AllianceFundReward(value);
			case AllianceXPReward.KEY:
				return new AllianceXPReward(value);
			case AllianceHonourReward.KEY:
				return new AllianceHonourReward(value);
		}
		return new QuestReward(key, value);
	}
}
