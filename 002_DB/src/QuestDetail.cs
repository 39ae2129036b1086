/*
 * Shows one quest's localized name, description, icon and reward slots, rebuilt from the quest
 * store each time SetData finds the quest. Setup first destroys the previous reward slots, then
 * clones one prefab per reward and re-lays the grid and scroll view. While shown, it listens for
 * quest completion and rebuilds itself when the completed quest is the displayed one. Clear tears
 * down the slots and the listener.
 */
using UnityEngine;
using System.Collections.Generic;
using DB;
using I2.Loc;

public class QuestDetail : MonoBehaviour
{
    public UILabel questInstructionsTitle;
    public UILabel questInstructions;
    public QuestRewardSlotEmpire rewardPrefab;
    public UIGrid rewardContainer;
    public QuestIconRenderer iconRenderer;
    public UIScrollView scrollView;

    private QuestData2 questData;
    private bool addedHandler = false;
    private bool needToReset = false;

    private List<QuestRewardSlotEmpire> _items = new List<QuestRewardSlotEmpire>();

    private void OnSecondEvent(int serverTime)
    {
    }

    private void DestroyRewards()
    {
        if (_items.Count > 0)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                QuestRewardSlotEmpire slot = _items[i];
                slot.Clear();
                NGUITools.SetActive(slot.gameObject, false);
                // Reparenting takes the slot out of the grid at once, because Destroy only takes
                // effect at the end of the frame.
                slot.transform.parent = transform;
                GameObject.Destroy(slot.gameObject);
            }
            _items.Clear();
        }
    }

    private void Setup()
    {
        questInstructionsTitle.text = ScriptLocalization.Get(questData.Info.Loc_Name, false);
        questInstructions.text = ScriptLocalization.Get(questData.Info.Loc_Desc, false);
		iconRenderer.SetData(questData.QuestID);
        DestroyRewards();
        for (int i = 0; i < questData.Rewards.Count; ++i)
        {
            var reward = questData.Rewards[i];
            GameObject container = rewardContainer.gameObject;
            GameObject prefab = rewardPrefab.gameObject;
            GameObject child = NGUITools.AddChild(container, prefab);
            QuestRewardSlotEmpire slot = child.GetComponent<QuestRewardSlotEmpire>();
            child.SetActive(true);
            slot.Setup(questData.Rewards[i]);
            _items.Add(slot);
        }
        rewardContainer.repositionNow = true;
		rewardContainer.Reposition();

        scrollView.ResetPosition();
        // Removing and then re-adding keeps exactly one subscription however often Setup runs,
        // since addedHandler guards both steps.
        RemoveEventHandlr();
        AddEventHandler();
	}

    private void AddEventHandler()
    {
        if (!addedHandler)
        {
            addedHandler = true;
            PlayerData.inst.QuestManager.OnQuestCompleted += Refresh;
        }
    }
    private void Refresh ( long questId )
    {
        // Only a completion for the displayed quest triggers a rebuild.
        if (questId == questData.QuestID)
        {
            Setup();
        }
        needToReset = true;
    }

    public void SetData ( long questId )
    {
        // An unknown id leaves the previous quest on screen.
        QuestData2 data = DBManager.inst.DB_Quest.Get(questId);
        if (data != null)
        {
            questData = data;
            Setup();
        }
    }

    void RemoveEventHandlr()
    {
        if (addedHandler)
        {
            addedHandler = false;
            PlayerData.inst.QuestManager.OnQuestCompleted -= Refresh;
        }
    }



    public void Clear()
    {
        DestroyRewards();
        RemoveEventHandlr();
    }

}
