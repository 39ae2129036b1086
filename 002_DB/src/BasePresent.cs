using DB;

/// <summary>
/// What the quest screens show of one quest beside its text: an icon (QuestIconType 0 a sprite,
/// 1 a texture, 2 a prefab, at QuestIconPath), a count, an upgrade arrow and a progress bar with
/// its text, brought up to date by Refresh. Create picks the form for the quest: an alliance timer
/// quest follows its job (AllianceQuestUIPresent); any other quest shows its own state, full once
/// it is done.
/// </summary>
public class BasePresent
{
	private long _questId;

	public long QuestID
	{
		get { return _questId; }
	}

	public virtual int QuestIconType
	{
		get { return 0; }
	}

	public string QuestIconPath { get; protected set; }

	public long Count { get; protected set; }

	/// <summary>
	/// The count shows only when there is one.
	/// </summary>
	public bool NeedDisplayCount
	{
		get { return Count > 0; }
	}

	public bool IsUpgarde { get; protected set; }

	public float ProgressValue { get; protected set; }

	public string ProgressContent { get; protected set; }

	/// <summary>
	/// A quest of the quest table is full once it is completed or claimed, empty before; a quest
	/// it does not hold is empty.
	/// </summary>
	public virtual void Refresh()
	{
		QuestData2 quest = DBManager.inst.DB_Quest.Get(_questId);
		ProgressValue = quest != null && quest.Status != QuestData2.STATUS_ACTIVE ? 1f : 0f;
		ProgressContent = string.Empty;
	}

	public float GetProgressBarValue()
	{
		return ProgressValue;
	}

	public string GetProgressContent()
	{
		return ProgressContent;
	}

	public static BasePresent Create(int internalId, long questId)
	{
		TimerQuestData timerQuest = DBManager.inst.DB_Local_TimerQuest.Get(questId);
		BasePresent present;
		if (timerQuest != null && timerQuest.type == TimerQuestData.QuestType.TYPE_ALLIANCE)
			present = new AllianceQuestUIPresent();
		else
			present = new BasePresent();
		present._questId = questId;
		return present;
	}
}
