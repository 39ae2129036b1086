/*
 * Quest list dialog with one recommended slot, a fixed array of common slots, and a detail panel
 * for the selected quest. UpdateUI fills the slots from the quest store, shows a finished
 * placeholder for an empty section and an all-finished view when both sections are empty, then
 * selects the first filled slot. Clicking a slot loads the detail panel and marks only the
 * matching slot as selected. While open it rebuilds on quest removal and on claim; closing
 * unsubscribes and clears every slot and the detail panel.
 */
using UnityEngine;
using DB;
using UI;
using I2.Loc;

public class QuestNew_Dlg : Dialog
{
    public QuestItemRenderer[] commonQuests;
	public QuestItemRenderer recommendQuest;
    public UnityEngine.GameObject recommendContent;
    public UnityEngine.GameObject commonContent;
    public UnityEngine.GameObject recommendFinish;
    public UnityEngine.GameObject commonFinish;

    public QuestDetail questDetail;

    public UILabel title;
    public GameObject allFinishGameObject;

    private void ResetButton()
    {
    }


    /// <summary>
    /// Fills the alliance quest config and the local timer-quest store with five generated active
    /// entries, creating the config if it is missing.
    /// </summary>
    private void CreateFakeDatas()
    {
        //fake some datas
        if (ConfigManager.inst.DB_AllianceQuest == null) { ConfigManager.inst.DB_AllianceQuest = new ConfigAllianceQuest(); }
        for (int i = 0; i < 5; i++)
        {
            int idx = (int)ClientIdCreater.CreateLongId(ClientIdCreater.IdType.ITEM);
            ConfigManager.inst.DB_AllianceQuest.CreateFakeData(idx);
            DBManager.inst.DB_Local_TimerQuest.CreateFakeData(idx, TimerQuestData.QuestStatus.STATUS_ACTIVE);
        }
    }

    private void SetItemVisiable(MonoBehaviour item, bool visable = false)
    {
        NGUITools.SetActive(item.gameObject, visable);
    }

    #region Dialog Info
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        AddEventHandler();
        UpdateUI();

    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        RemoveEventHandler();
        Clear();
        base.OnClose(orgParam);
    }

    #endregion

    #region auto refresh
    private void DestroyEffect()
    {
    }


    private void AddEventHandler()
    {
        DBManager.inst.DB_Quest.onDataRemoved += Refresh;
        PlayerData.inst.QuestManager.OnQuestClaimed += ClaimHandler;
    }


    void Refresh(long id)
    {
        UpdateUI();
    }

    private void RemoveEventHandler()
    {
        DBManager.inst.DB_Quest.onDataRemoved -= Refresh;
        PlayerData.inst.QuestManager.OnQuestClaimed -= ClaimHandler;
    }
    #endregion
    #region  UI
    
    void Clear()
    {
        for (int i = 0; i < commonQuests.Length; ++i)
        {
            commonQuests[i].Clear();
        }
        questDetail.Clear();
        recommendQuest.Clear();
    }

    private void UpdateUI()
    {
        RefreshEmpireQuest();
    }

	void RefreshAllainceQuest()
	{
        title.text = ScriptLocalization.Get("id_uppercase_alliance_quests", false);
	}

    void RefreshEmpireQuest()
    {
        // flag stays true only when both the recommended and common sections are empty.
        bool flag = true;
        QuestItemRenderer first = null;
        if (DBManager.inst.DB_Quest.RecommendQuest == null)
        {
            NGUITools.SetActive(recommendFinish, true);
            NGUITools.SetActive(recommendContent, false);
        }
        else
        {
            flag = false;
            NGUITools.SetActive(recommendFinish, false);
            NGUITools.SetActive(recommendContent, true);
			recommendQuest.SetData(DBManager.inst.DB_Quest.RecommendQuest.QuestID);
			recommendQuest.OnQuestItemClickDelegate = OnQuestItemClick;
            first = recommendQuest;
        }
        title.text = ScriptLocalization.Get("id_uppercase_quests", false);

        var commons = DBManager.inst.DB_Quest.CommonQuests;
        if (commons == null || commons.Count == 0)
        {
            NGUITools.SetActive(commonFinish, true);
            NGUITools.SetActive(commonContent, false);
        }
        else
        {
            flag = false;
            NGUITools.SetActive(commonFinish, false);
            NGUITools.SetActive(commonContent, true);
            // Slots beyond the number of common quests are hidden, and quests beyond the slot
            // count are not shown. With 3 quests and 5 slots, slots 0 to 2 are filled and 3 to 4
            // are hidden.
            for (int i = 0; i < commonQuests.Length; ++i)
            {
                QuestItemRenderer item = commonQuests[i];
                if (i < commons.Count)
                {
                    NGUITools.SetActive(item.gameObject, true);
                    item.SetData(commons[i].QuestID);
                    item.OnQuestItemClickDelegate = OnQuestItemClick;
                    // The recommended quest wins as first; otherwise the first filled common slot
                    // is used.
                    if (first == null)
                    {
                        first = item;
                    }
                }
                else
                {
                    NGUITools.SetActive(item.gameObject, false);
                }
            }
        }

        if(flag == true)
        {
            NGUITools.SetActive(questDetail.gameObject,false);
            NGUITools.SetActive(allFinishGameObject,true);
        }

        // If the first slot is already selected, the click handler is called directly so the
        // detail panel still reloads; otherwise only its Selected flag is set.
        if (first != null)
        {
            if (!first.Selected)
            {
                first.Selected = true;
            }
            else
            {
                OnQuestItemClick(first.QuestID);
            }
        }
    }

	private void OnQuestItemClick(long questId)
	{
		if (questDetail != null)
        {
            questDetail.SetData(questId);
        }
		// Selection is compared by quest id, so the clicked slot is selected and every other slot
		// is deselected.
		recommendQuest.Selected = recommendQuest.QuestID == questId;
		for (int i = 0; i < commonQuests.Length; i++)
        {
            QuestItemRenderer item = commonQuests[i];
            item.Selected = item.QuestID == questId;
        }
	}

    void ClaimHandler(QuestRewardAgent agent)
    {
        UpdateUI();
    }
    #endregion

}
