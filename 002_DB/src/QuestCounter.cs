using UnityEngine;
using DB;

/// <summary>
/// The badge on the HUD's quest button: how many quests are done and wait to be claimed. It
/// counts when it starts and again whenever a quest changes or goes; hidden at zero.
/// </summary>
public class QuestCounter : MonoBehaviour
{
	public GameObject badge;
	public UILabel count;

	private bool _listening;

	void Start()
	{
		DBManager.inst.DB_Quest.onDataChanged += OnQuestChanged;
		DBManager.inst.DB_Quest.onDataRemoved += OnQuestChanged;
		_listening = true;
		Refresh();
	}

	private void OnQuestChanged(long questId)
	{
		Refresh();
	}

	private void Refresh()
	{
		int completed = 0;
		foreach (QuestData2 quest in DBManager.inst.DB_Quest.Datas.Values)
		{
			if (quest.Status == QuestData2.STATUS_COMPLETED)
			{
				completed++;
			}
		}
		badge.SetActive(completed > 0);
		count.text = completed.ToString();
	}

	public void Dispose()
	{
		if (_listening)
		{
			DBManager.inst.DB_Quest.onDataChanged -= OnQuestChanged;
			DBManager.inst.DB_Quest.onDataRemoved -= OnQuestChanged;
			_listening = false;
		}
	}
}
