/*
 * Level-up popup for the lord. OnShow looks up the HeroPointData for the new level and fills the
 * level, power and skill-point labels, the portrait, the banner and the reward slots. It then
 * records the level as last notified, both locally and on the server. The close button plays the
 * reward collection animation and closes with a parameter, which makes OnClose call
 * CitadelSystem.OpenLordLevelUpPopUp. The tutorial is paused while the popup is shown and resumed
 * on close.
 */
#pragma warning disable 169, 649

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using UI;

//主公升级的弹窗通知
public class LordLevelUp : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public int level;
    }

    [System.Serializable]
    protected class Panel
    {
        public UILabel level;
        public UILabel power;
        public UILabel talentpoint;
        public UITexture lordimage;
        public UITexture headerbg;

        /// <summary>
        /// Six reward slots assigned in the inspector, filled by index in the rewards dictionary's
        /// order. The 6 here is only the initial capacity, not a count.
        /// </summary>
        public List<ItemRewardInfo> items = new List<ItemRewardInfo>(6);
    }

    public int curLevel;

    [SerializeField]
    Panel panel;

    public void OnCloseButtonClick()
    {
        // StartCoroutine runs the coroutine up to its first yield right away, so the rewards are
        // queued and collected before the next line closes the popup.
        StartCoroutine(PlayCloseAnimation());

        OnAnimationFinished();
    }

    IEnumerator PlayCloseAnimation()
    {
        var hpd = ConfigManager.inst.DB_Hero_Point.GetHeroPointData(curLevel.ToString());
        if (hpd != null)
        {
            RewardsCollectionAnimator.Instance.Clear();
            foreach (var item in hpd.Rewards.rewards)
            {
                // Reward keys are item ids stored as strings; a non-numeric key makes int.Parse
                // throw.
                int itemid = int.Parse(item.Key);
                int itemcount = item.Value;
                var isi = ConfigManager.inst.DB_Items.GetItem(itemid);
                var irid = new ItemRewardInfo.Data();
                irid.count = itemcount;
                irid.icon = isi.ImagePath;
                RewardsCollectionAnimator.Instance.items.Add(irid);
            }
            RewardsCollectionAnimator.Instance.CollectItems(false);
        }
        yield return null;
    }

    private void OnAnimationFinished()
    {
        UIManager.inst.ClosePopup(ID, new Popup.PopupParameter());
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        TutorialManager.Instance.Pause();
        AudioManager.Instance.PlaySound("sfx_ui_levelup");
        this.curLevel = (orgParam as Parameter).level;

        HeroPointData hpd = ConfigManager.inst.DB_Hero_Point.GetHeroPointData(curLevel.ToString());
        if (hpd == null)
        {
            // With no data for this level, the labels keep their previous contents and the level
            // is neither recorded nor sent.
            return;
        }

        panel.level.text = ScriptLocalization.Get("barracks_02_uppercase_level", false) + " " + hpd.Level;
        panel.power.text = "+" + hpd.Power;
        panel.talentpoint.text = "+" + hpd.SkillPoints;
        BuilderFactory.Instance.HandyBuild(panel.lordimage, PlayerData.inst.userData.PortraitPath);
        BuilderFactory.Instance.HandyBuild(panel.headerbg, "Texture/lord_level_up_banner");

        if (hpd.Rewards.rewards.Count != 6)
        {
            //可能是服务器的doc 又出问题
            Debug.LogWarning("wrong rewards count!!!");
        }

        int i = 0;
        foreach (var item in hpd.Rewards.rewards)
        {
            int itemid = int.Parse(item.Key);
            int itemcount = item.Value;
            ItemRewardInfo.Data irid = new ItemRewardInfo.Data();
            var isi = ConfigManager.inst.DB_Items.GetItem(itemid);
            irid.name = ScriptLocalization.Get(isi.Loc_Name_Id, false);
            irid.icon = isi.ImagePath;
            irid.count = itemcount;
            panel.items[i].SeedData(irid);
            i++;
        }

        //记下该等级角色的通知状态 
        Hashtable table = new Hashtable();
        table["uid"] = PlayerData.inst.uid;
        table["value"] = curLevel;
        table["name"] = "last_notify_level";
        // The time is scaled by 1000 and truncated: 12.3456 becomes 12345.
        DB.DBManager.inst.DB_Stats.Update(table, (long)(NetServerTime.inst.UpdateTime * 1000d));
        MessageHub.inst.GetPortByAction("Hero:notifyLastLevel").SendRequest(Utils.Hash(
            "uid", PlayerData.inst.uid,
            "level", curLevel
        ), null, true);
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        BuilderFactory.Instance.Release(panel.lordimage);

        TutorialManager.Instance.Resume();

        if (orgParam != null)
            CitadelSystem.inst.OpenLordLevelUpPopUp();
    }
}
