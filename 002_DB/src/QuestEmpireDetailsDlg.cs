/*
 * Dialog showing one quest, opened with a Parameter that holds the quest id. It shows text and
 * icon, a claim or go-to button chosen by status, reward slots split across two tables, and a
 * progress bar taken from the quest's present. OnOpen loads the quest and calls Setup, which
 * rebuilds the rewards and subscribes to quest completion so the view refreshes when that quest
 * completes. Closing, hiding or backing out unsubscribes and destroys the reward objects. Claiming
 * notifies the quest manager, marks the local record claimed and returns to the previous dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using UI;

public class QuestEmpireDetailsDlg : Dialog
{
    public UILabel dialogTitle;
    public UILabel questInstructionsTitle;
    public UILabel questInstructions;
    public UITable rewardsTable;
    public UIButton claimRewardButton;

    public UILabel timerBarDescription;
    public UIProgressBar progress;
    public UIButton goToButton;
    public UnityEngine.GameObject normalRewardPrefab;
    public UnityEngine.GameObject itemRewardPrefab;
    public QuestRewardSlotEmpire rewardPrefab;
    public UITable itemRewardContainer;
    public UITable normalRewardContainer;
    public QuestIconRenderer iconRenderer;

    private DB.QuestData2 questData;
    private bool addedHandler = false;
    private bool needToReset = false;


    private List<QuestRewardSlotEmpire> _items = new List<QuestRewardSlotEmpire>();

    /// <summary>
    /// Builds zero-padded hours, minutes and seconds; 3725 gives hr 1, min 2, sec 5, so "01:02:05".
    /// Hours are not capped, so 100 hours prints as "100".
    /// </summary>
    public string GetFormattedTime(int inSeconds)
    {
        int hr = inSeconds / (60 * 60);
        int min = (inSeconds % (60 * 60)) / 60;
        int sec = inSeconds % 60;

        return string.Format("{0}:{1}:{2}", hr < 10 ? ("0" + hr) : hr.ToString(), min < 10 ? ("0" + min) : min.ToString(), sec < 10 ? ("0" + sec) : sec.ToString());
    }

    void OnSecondEvent(int serverTime)
    {
        RefreshTimeText();
        RefreshProgressBar();
    }

    public void OnClaimClick()
	{
        // The manager is told first, then the local record is marked claimed, and only then is the
        // dialog left.
        PlayerData.inst.QuestManager.ClaimQuest(questData.QuestID);
        questData.Claim();
        BackToQuest(true);
    }

    /// <summary>
    /// Destroys the reward objects under their tables and forgets the slots.
    /// </summary>
    private void DestroyRewards()
    {
        if (_items.Count > 0)
        {
            for (int i = 0; i < _items.Count; ++i)
            {
                if (_items[i] == null)
                {
                    continue;
                }
                Transform t = _items[i].transform;
                // A slot may sit below its prefab root (Setup finds it with
                // GetComponentInChildren), so climb to the ancestor directly under either reward
                // table and destroy that whole row.
                while (t.parent != null && t.parent != normalRewardContainer.transform && t.parent != itemRewardContainer.transform)
                {
                    t = t.parent;
                }
                // If no table ancestor exists, the loop stops at a root whose parent is null, and
                // nothing is destroyed.
                if (t.parent != null)
                {
                    NGUITools.Destroy(t.gameObject);
                }
            }
            _items.Clear();
        }
    }

    public void OnGotoBtnClickHandler() 
    {
        // Jumps to the quest's linked HUD target; an unknown link id does nothing.
        var hudInfo = ConfigManager.inst.DB_QuestLinkHud.GetQuestLinkHudInfo(questData.Info.LinkHudId);
        if (hudInfo != null)
        {
            LinkerHub.Instance.Distribute(hudInfo.Param);
        }
    }

    private void RefreshUIState() 
    {
    }

    private void Setup()
    {
        dialogTitle.text = ScriptLocalization.Get("id_uppercase_quest_detail", false);
        questInstructionsTitle.text = ScriptLocalization.Get(questData.Info.Loc_Name, false);
        questInstructions.text = ScriptLocalization.Get(questData.Info.Loc_Desc, false);
        goToButton.gameObject.SetActive(false);
		iconRenderer.SetData(questData.QuestID);
        // Status 1 shows the claim button. Otherwise the go-to button appears only when the
        // quest's link id is above zero.
        if (questData.Status == 1)
        {
            claimRewardButton.gameObject.SetActive(true);
            goToButton.gameObject.SetActive(false);
        }
        else
        {
            claimRewardButton.gameObject.SetActive(false);
            if (questData.Info.LinkHudId > 0)
            {
                goToButton.gameObject.SetActive(true);
            }
            
        }
        DestroyRewards();
        for (int i = 0; i < questData.Rewards.Count; ++i)
		{
            var reward = questData.Rewards[i];
            GameObject container = normalRewardContainer.gameObject;
            GameObject prefab = normalRewardPrefab;
            // Consumable and experience rewards go to the item table with the item prefab; every
            // other reward uses the normal table and prefab.
            if (reward is ConsumableReward || reward is ExperienceReward)
            {
                container = itemRewardContainer.gameObject;
                prefab = itemRewardPrefab;
            }
			GameObject child = NGUITools.AddChild(container, prefab);
            QuestRewardSlotEmpire slot = child.GetComponentInChildren<QuestRewardSlotEmpire>();
			child.SetActive(true);
            slot.Setup(questData.Rewards[i]);
            _items.Add(slot);
        }
        // Asks each table to lay out its new children on its next update.
        normalRewardContainer.repositionNow = true;
        itemRewardContainer.repositionNow = true;

        RefreshProgressBar();
        // Removing before adding keeps a single completion subscription across repeated Setup
        // calls.
        RemoveEventHandlr();
        AddEventHandler();
    }

    void RefreshTimeText()
    {
    }

    public void OnSpeedUpBtnPress()
    {
    }

    private void AddEventHandler()
    {
        if (!addedHandler)
        {
            addedHandler = true;
            PlayerData.inst.QuestManager.OnQuestCompleted += Refresh;
        }
    }
    private void Refresh(long questId)
    {
        // Only completion of the displayed quest rebuilds the dialog.
        if (questId == questData.QuestID)
        {
            Setup();
        }
        needToReset = true;
    }

    private void RemoveEventHandlr()
    {
        if (addedHandler)
        {
            addedHandler = false;
            PlayerData.inst.QuestManager.OnQuestCompleted -= Refresh;
        }
    }

    private void Reset()
    {
    }

    private void RefreshProgressBar()
    {
        if (questData == null)
        {
            return;
        }
        Reset();
        var present = questData.Present;
        // Without a present, the progress bar and its text are left as they were.
        if (present != null)
        {
            present.Refresh();
            progress.gameObject.SetActive(true);
            progress.value = present.GetProgressBarValue();
			timerBarDescription.text = present.GetProgressContent();
        }
    }
    public void CloseDlg()
    {
        UIManager.inst.CloseDlg();
    }

    protected override void OnBackHandler()
    {
        RemoveEventHandlr();
        DestroyRewards();
    }

	void BackToQuest(bool resetScrollView = false)
	{
		UIManager.inst.BackToPreDlg();
	}

    #region Dialog Info
    public class Parameter : UI.Dialog.DialogParameter
    {
        public long questId;
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        Parameter param = orgParam as Parameter;
        // A parameter of any other type leaves the dialog's content unchanged.
        if (param != null)
        {
            questData = DB.DBManager.inst.DB_Quest.Get(param.questId);
            gameObject.SetActive(true);
            needToReset = false;
            Setup();
        }
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        RemoveEventHandlr();
        DestroyRewards();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        // Hiding releases the same subscription and reward objects as closing.
        RemoveEventHandlr();
        DestroyRewards();
    }
    #endregion
}
