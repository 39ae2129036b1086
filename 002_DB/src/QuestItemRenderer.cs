using System;
using UnityEngine;
using DB;
using I2.Loc;

/// <summary>
/// One quest in the quest list: its name, and a mark while it is the selected one. Clicking it
/// selects it.
/// </summary>
public class QuestItemRenderer : MonoBehaviour
{
	public UILabel questName;
	public GameObject selectedMark;

	/// <summary>
	/// Called with the quest id when the item becomes selected.
	/// </summary>
	public Action<long> OnQuestItemClickDelegate;

	private long _questId;
	private bool _selected;

	public long QuestID
	{
		get { return _questId; }
	}

	/// <summary>
	/// Shows or hides the mark. Going from not selected to selected calls OnQuestItemClickDelegate;
	/// setting it to true again does not.
	/// </summary>
	public bool Selected
	{
		get { return _selected; }
		set
		{
			bool fire = value && !_selected;
			_selected = value;
			NGUITools.SetActive(selectedMark, value);
			if (fire && OnQuestItemClickDelegate != null)
			{
				OnQuestItemClickDelegate(_questId);
			}
		}
	}

	/// <summary>
	/// An unknown id keeps the id but leaves the name as it was.
	/// </summary>
	public void SetData(long questId)
	{
		_questId = questId;
		QuestData2 quest = DBManager.inst.DB_Quest.Get(questId);
		if (quest != null)
		{
			questName.text = ScriptLocalization.Get(quest.Info.Loc_Name, false);
		}
	}

	/// <summary>
	/// Unselects the item and drops the dialog's handler, so a closed dialog is not called back.
	/// </summary>
	public void Clear()
	{
		OnQuestItemClickDelegate = null;
		Selected = false;
	}

	void OnClick()
	{
		Selected = true;
	}
}
