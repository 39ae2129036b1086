/*
 * Shows the dragon level-up popup. OnShow reads the new level from its Parameter and looks up the
 * config rows keyed "dragon_level_N" for that level and the one before it. From them it fills the
 * level label, the boost gain, up to three reward items, up to two newly unlocked skills and the
 * number of newly opened skill slots. It then spawns the dragon model, records the level as
 * notified and claims the level-up. Closing queues the same rewards into the reward-collection
 * animation before the popup closes. The tutorial is paused in OnShow and resumed in OnClose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;
using I2.Loc;


/// <summary>
/// Dragon level up popup.
/// </summary>
public class DragonLevelUpPopup : Popup
{
    /// <summary>
    /// Widget references assigned in the inspector; OnShow fills all of them.
    /// </summary>
    [SerializeField] private Panel panel;
    /// <summary>
    /// Set in OnShow from the Parameter. PlayCloseAnimation reads it again later to rebuild the
    /// reward list, so OnShow must have run before a close button is pressed.
    /// </summary>
    private int curLevel;
    /// <summary>
    /// Created by CreateDragon and disposed by ReleaseDragon, which runs before each re-creation
    /// and in OnClose.
    /// </summary>
    private DragonView _dragonView;
 

    public DragonLevelUpPopup()
    {}

    /// <summary>
    /// Unity runs a coroutine's body synchronously up to its first yield, so the rewards are handed
    /// to the animator before ClosePopup is called.
    /// </summary>
    public void OnCloseButtonClick()
    {
        StartCoroutine(PlayCloseAnimation());
        UIManager.inst.ClosePopup(ID);
    }

    /// <summary>
    /// Closes this popup first, which also plays its reward animation, and then opens the skill
    /// dialog.
    /// </summary>
    public void OnDragonSkillButtonClick()
    {
        OnCloseButtonClick();
        UIManager.inst.OpenDlg("Dragon/DragonSkillDlg", (UIControler.UIParameter)null, true, true, true);
    }

    /// <summary>
    /// Clears the animator's item list so entries from an earlier popup don't mix in. It then adds
    /// an icon and count for every reward of the current level and starts the collection. Unlike
    /// OnShow, it does not cap the list at three. Reward keys are item ids stored as strings;
    /// int.Parse throws FormatException on a non-numeric key.
    /// </summary>
    private IEnumerator PlayCloseAnimation()
    {
        DragonInfo hpd = ConfigManager.inst.DB_ConfigDragon.GetDragonInfo("dragon_level_" + curLevel.ToString());

        if(hpd != null && hpd.Rewards.rewards != null)
        {
            RewardsCollectionAnimator.Instance.Clear();
            foreach (var reward in hpd.Rewards.rewards)
            {
                int itemid = int.Parse(reward.Key);
                int itemcount = reward.Value;
                ItemStaticInfo isi = ConfigManager.inst.DB_Items.GetItem(itemid);
                ItemRewardInfo.Data data = new ItemRewardInfo.Data();
                data.count = itemcount;
                data.icon = isi.ImagePath;
                RewardsCollectionAnimator.Instance.items.Add(data);
            }
            RewardsCollectionAnimator.Instance.CollectItems(false);
        }

        // All the work happens before this yield; the yield only makes the method a valid
        // coroutine.
        yield return null;
    }

    private void CreateDragon()
    {
        // Disposes any earlier model so that calling this twice does not leave two views.
        ReleaseDragon();
        
        var vda = DragonUtils.GetDragonViewData(PlayerData.inst.dragonData);
        _dragonView = new DragonView();
        _dragonView.Mount(panel.dragonroot.transform, Vector3.zero, Quaternion.Euler(Vector3.one), Vector3.one);
        // Puts the model on the same render layer as its root, so the camera that draws the popup
        // also draws the dragon.
        _dragonView.SetRendererLayer(panel.dragonroot.layer);
        _dragonView.Load(vda);
        _dragonView.OnStateChange += OnDragonViewStateChange;
    }

    private void OnDragonViewStateChange(SpriteView.State arg1, SpriteView.State arg2)
    {
        if (arg1 == SpriteView.State.Initialized && arg2 == SpriteView.State.Loaded)
        {
       
        }
    }

    private void ReleaseDragon()
    {
        if (_dragonView != null)
        {
            _dragonView.Dispose();
        }
    }
    /// <summary>
    /// Raises the on show event.
    /// </summary>
    /// <param name="orgParam">Org parameter.</param>
    public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
        TutorialManager.Instance.Pause();
        AudioManager.Instance.PlaySound("sfx_ui_dragon_levelup");
        // orgParam must be a DragonLevelUpPopup.Parameter. With any other type the as-cast yields
        // null and reading level throws.
        curLevel = (orgParam as Parameter).level;
        // Stays 0 at level 1, so the shown gain there is the whole level-1 boost.
        float pre_boost = 0;
        if (curLevel > 1)
        {
            DragonInfo pre_dragonInfo = ConfigManager.inst.DB_ConfigDragon.GetDragonInfo("dragon_level_" + (curLevel - 1).ToString());
            pre_boost = pre_dragonInfo.level_boost;
        }
        DragonInfo hpd = ConfigManager.inst.DB_ConfigDragon.GetDragonInfo("dragon_level_" + curLevel.ToString());
        
        panel.level.text = ScriptLocalization.Get("barracks_02_uppercase_level") + " " + hpd.level;
        // level_boost is a fraction, so the difference is scaled to a percent. For example, 0.15
        // at level 3 minus 0.10 at level 2 gives 0.05 × 100 = 5, shown as "+5%" on both the light
        // and dark labels.
        string numbergreaterthanonehundred = Utils.ConvertNumberToNormalString3((hpd.level_boost - pre_boost) * 100);
        panel.lightPower.text = "+" + numbergreaterthanonehundred + "%";
        panel.darkPower.text = "+" + numbergreaterthanonehundred + "%";

        if (hpd.Rewards.rewards != null)
        {
            // index walks panel.items in reward order. The loop breaks once three widgets are
            // filled, so any further rewards are not shown in the popup.
            int index = 0;
            foreach (var reward in hpd.Rewards.rewards)
            {
                int itemid = int.Parse(reward.Key);
                int itemcount = reward.Value;
                ItemRewardInfo.Data data = new ItemRewardInfo.Data();
                ItemStaticInfo isi = ConfigManager.inst.DB_Items.GetItem(itemid);
                data.name = ScriptLocalization.Get(isi.Loc_Name_Id);
                data.icon = isi.ImagePath;
                data.count = itemcount;
                panel.items[index].SeedData(data);
                index++;
                if (index == 3)
                    break;
            }
        }

        


        // Slots opened by this level: the whole count at level 1, otherwise the difference from
        // the previous level. For example, skill_slot 4 at level 5 and 3 at level 4 gives 1.
        int unlockSlotCount = 0;

        if (curLevel == 1)
        {
            unlockSlotCount = hpd.skill_slot;
        }
        else
        {
            DragonInfo hpd2 = ConfigManager.inst.DB_ConfigDragon.GetDragonInfo("dragon_level_" + (curLevel - 1).ToString());
            unlockSlotCount = hpd.skill_slot - hpd2.skill_slot;
        }

        // Picks rank 1 of every skill whose required dragon level equals the new level, i.e. the
        // skills this level unlocks.
        List<ConfigDragonSkillMainInfo> skillconfs = ConfigManager.inst.DB_ConfigDragonSkillMain.DragonSkills.FindAll((ConfigDragonSkillMainInfo d) => { return curLevel == d.req_dragon_level && 1 == d.level ; });

        // There are two skill widgets. Widgets without a matching skill are hidden; the others
        // show the name and icon of the skill's group.
        for (int iSkill = 0; iSkill < 2; iSkill++)
        {
            if (iSkill >= skillconfs.Count)
            {
                panel.unlockSkills[iSkill].gameObject.SetActive(false);
            }
            else
            {
                UnlockSkillInfo.Data data = new UnlockSkillInfo.Data();
                var skillgroup = ConfigManager.inst.DB_ConifgDragonSkillGroup.GetDragonSkillGroupInfo(skillconfs[iSkill].group_id);
                data.name = Utils.XLAT(skillgroup.localization_name);
                data.icon = skillgroup.IconPath;
                panel.unlockSkills[iSkill].SeedData(data);
            }
        }

        // Layout: if slots were opened, show the slot count and hide the no-unlock tip. Otherwise
        // hide the slot widget and show the tip only when no skill unlocked either. When skills
        // did unlock, move the skill group to the slot widget's x position to fill the gap.
        if(unlockSlotCount != 0)
        {
            ItemRewardInfo.Data data = new ItemRewardInfo.Data();
            data.count = unlockSlotCount;
            panel.unlockSlot.SeedData(data);
            panel.notip.gameObject.SetActive(false);
        }else
        {
            if (skillconfs.Count == 0)
                panel.notip.gameObject.SetActive(true);
            else
            {
                panel.notip.gameObject.SetActive(false);
                Vector3 localPos = panel.unlockSkillGroup.localPosition;
                localPos.x = panel.unlockSlot.transform.localPosition.x;
                panel.unlockSkillGroup.localPosition = localPos;
            }
            panel.unlockSlot.gameObject.SetActive(false);
        }
                
        CreateDragon();
        //set as read
        Hashtable hashtable = new Hashtable();
        hashtable[(object)"uid"] = (object)PlayerData.inst.uid;
        hashtable[(object)"value"] = (object)curLevel;
        hashtable[(object)"name"] = (object)"last_notify_dragon_level";
        // Stores "last_notify_dragon_level" = curLevel for this player. The update time is
        // NetServerTime.UpdateTime × 1000 as a long, e.g. 12.5 becomes 12500.
        DB.DBManager.inst.DB_Stats.Update(hashtable, (long)((double)NetServerTime.inst.UpdateTime * 1000.0));
        PlayerData.inst.dragonController.ClaimDragonLevelup(curLevel);

        BuilderFactory.Instance.HandyBuild(panel.headerbg, "Texture/lord_level_up_banner", null);
    }


    /// <summary>
    /// Disposes the model and resumes the tutorial paused in OnShow before calling
    /// CitadelSystem.OpenDragonLevelUpPopUp.
    /// </summary>
    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        ReleaseDragon();
        TutorialManager.Instance.Resume();
        CitadelSystem.inst.OpenDragonLevelUpPopUp();
    }

    #region Nested type: Parameter

    /// <summary>
    /// Carries the new dragon level into OnShow; it defaults to 0 when the caller leaves it unset.
    /// </summary>
    public class Parameter : PopupParameter
    {
        public int level = 0;
    }

	#endregion	

	#region Nested type: Panel

	[System.Serializable]
	protected class Panel
	{
        public UILabel level;
        public UILabel lightPower;
        public UILabel darkPower;
        
        public UILabel notip;
        public GameObject dragonroot;

        /// <summary>
        /// OnShow indexes unlockSkills at 0 and 1, and items at 0 to 2. The constructor arguments
        /// only set initial capacity, so the inspector must supply that many entries.
        /// </summary>
        public List<UnlockSkillInfo> unlockSkills = new List<UnlockSkillInfo>(2);
        public ItemRewardInfo unlockSlot;
        public List<ItemRewardInfo> items = new List<ItemRewardInfo>(3);

        public Transform unlockSkillGroup;
        public UITexture headerbg;
    }

	#endregion
}
