/*
 * Pages through alliance technology tiers, one tier per page. On open it fetches research state
 * with "AllianceTech:getResearches", stores it, and starts on the tier of the alliance's marked
 * tech, or tier 1 if that tech is unknown. RefreshDlg fills the main panel for _curLevel and sets
 * the arrow buttons. A page click fills a temporary panel with the next tier off to one side,
 * plays a slide animation and changes _curLevel at once. The animation's end event,
 * OnSwitchAnimEnd, resets the container and calls RefreshDlg to move the new tier into the main
 * panel.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UI;
using DB;

public class AllianceTechDlg : Dialog
{
    [Serializable]
    protected class Panel
    {
        public const int DEFAULT_PANEL_INDEX = 1;
        public const int MIN_TECH_TIER = 1;
        public const int MAX_TECH_TIER = 2;
        /// <summary>
        /// The temporary panel starts this far left or right of the main panel; the switch
        /// animations move the container that holds both.
        /// </summary>
        public const int SWITCH_TEMP_POSITION = 2600;
        public const string SWITCH_ANIM_LEFT = "alliance_tech_switch_left";
        public const string SWITCH_ANIM_RIGHT = "alliance_tech_switch_right";

        public UITexture allianceHonerIcon;
        public UILabel allianceHoner;

        public Transform panelContianerTrans;
        public Animation panelAnimation;

        public AllianceTechDlgPanel panel;
        public AllianceTechDlgPanel tmpPanel;

        public UILabel title;
        public UIButton BT_leftLevel;
        public UILabel leftArrowText;
        public UIButton BT_rightLevel;
        public UILabel rightArrowText;
        public Transform rightLock;
    }

    /// <summary>
    /// Tier on display. It is set by the open request's callback and changed one step per page
    /// click.
    /// </summary>
    private int _curLevel;

    [SerializeField]
    private Panel panel;

    public void OnTechChanged(int techId)
    {
        RefreshDlg();
    }

    public void OnAllianceDataChanged(long allianceId)
    {
        // Shows the player's honor currency, and only while the player has alliance data; the
        // allianceId argument is not used.
        if (PlayerData.inst.allianceData != null)
            panel.allianceHoner.text = Utils.FormatThousands(PlayerData.inst.userData.currency.honor.ToString());
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        RequestManager.inst.SendRequest("AllianceTech:getResearches", null, (bool arg1, object arg2) =>
        {
            // On a failed request _curLevel stays as it was and the dialog is not refreshed.
            if (arg1)
            {
                PlayerData.inst.allianceTechManager.Update(arg2);

                int markTechId = PlayerData.inst.allianceData.techMark;
                AllianceTechInfo markTechInfo = ConfigManager.inst.DB_AllianceTech.GetItem(markTechId);
                if (markTechInfo != null)
                {
                    _curLevel = markTechInfo.TierIndex;
                }
                else
                {
                    _curLevel = Panel.MIN_TECH_TIER;
                }

                RefreshDlg();
            }
        }, true);
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        BuilderFactory.Instance.HandyBuild(panel.allianceHonerIcon, "Texture/Alliance/alliance_honor", null);
        if (PlayerData.inst.allianceData != null)
            panel.allianceHoner.text = Utils.FormatThousands(PlayerData.inst.userData.currency.honor.ToString());
        // Both handlers are added here and removed in OnHide, so DB changes refresh the dialog
        // only while it is shown.
        DBManager.inst.DB_AllianceTech.onDataChanged += OnTechChanged;
        DBManager.inst.DB_Alliance.onDataChanged += OnAllianceDataChanged;
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        DBManager.inst.DB_AllianceTech.onDataChanged -= OnTechChanged;
        DBManager.inst.DB_Alliance.onDataChanged -= OnAllianceDataChanged;
    }

    public void RefreshDlg()
    {
        panel.panel.Setup(_curLevel);

        panel.title.text = I2.Loc.ScriptLocalization.Get("alliance_knowledge_title", false);

        // Tier 1 or lower has no left arrow.
        if (_curLevel <= Panel.MIN_TECH_TIER)
        {
            panel.BT_leftLevel.gameObject.SetActive(false);
        }
        else
        {
            panel.BT_leftLevel.gameObject.SetActive(true);
            panel.BT_leftLevel.isEnabled = true;
            Dictionary<string, string> leftPara = new Dictionary<string, string>();
            leftPara.Add("num", (_curLevel - 1).ToString());
            panel.leftArrowText.text = I2.Loc.ScriptLocalization.GetWithPara("alliance_knowledge_level_num", leftPara);
        }

        // The right arrow is hidden at the configured maximum tier. Otherwise it is enabled only
        // below the alliance level, and the lock shows when it is not. Example: at alliance level
        // 3, tier 2 enables it with no lock, and tier 3 disables it and shows the lock.
        if (_curLevel >= ConfigManager.inst.DB_AllianceTech.maxTier)
        {
            panel.BT_rightLevel.gameObject.SetActive(false);
        }
        else
        {
            panel.BT_rightLevel.gameObject.SetActive(true);
            panel.BT_rightLevel.isEnabled = _curLevel < PlayerData.inst.allianceData.allianceLevel;
            Dictionary<string, string> rightPara = new Dictionary<string, string>();
            rightPara.Add("num", (_curLevel + 1).ToString());
            panel.rightArrowText.text = I2.Loc.ScriptLocalization.GetWithPara("alliance_knowledge_level_num", rightPara);
            panel.rightLock.gameObject.SetActive(_curLevel >= PlayerData.inst.allianceData.allianceLevel);
        }
    }

    public void OnLeftPageButtonClick()
    {
        panel.tmpPanel.gameObject.SetActive(true);
        panel.tmpPanel.Setup(_curLevel - 1);
        panel.tmpPanel.transform.localPosition = new Vector3(-Panel.SWITCH_TEMP_POSITION, 0, 0);

        // Both arrows stay disabled during the slide, so a second click cannot shift _curLevel
        // again; RefreshDlg re-enables them after OnSwitchAnimEnd.
        panel.BT_leftLevel.isEnabled = false;
        panel.BT_rightLevel.isEnabled = false;

        // Stopping first restarts the clip even if a previous slide is still playing.
        panel.panelAnimation.Stop();
        panel.panelAnimation.Play(Panel.SWITCH_ANIM_LEFT);

        // The main panel still shows the old tier until OnSwitchAnimEnd calls RefreshDlg.
        _curLevel--;
    }

    public void OnRightPageButtonClick()
    {
        panel.tmpPanel.gameObject.SetActive(true);
        panel.tmpPanel.Setup(_curLevel + 1);
        panel.tmpPanel.transform.localPosition = new Vector3(Panel.SWITCH_TEMP_POSITION, 0, 0);

        panel.BT_leftLevel.isEnabled = false;
        panel.BT_rightLevel.isEnabled = false;

        panel.panelAnimation.Stop();
        panel.panelAnimation.Play(Panel.SWITCH_ANIM_RIGHT);

        _curLevel++;
    }

    public void OnHelpClick()
    {
        HelpPopup.Parameter param = new HelpPopup.Parameter();
        param.id = "help_dragon_skill";
        UIManager.inst.OpenPopup("HelpPopup", param);
    }

    public void OnSwitchAnimEnd()
    {
        panel.panelAnimation.Stop();
        // Snapping the container back and refilling the main panel with the new tier leaves the
        // same tier on screen where the temporary panel stood.
        panel.panelContianerTrans.localPosition = Vector3.zero;
        panel.tmpPanel.gameObject.SetActive(false);

        RefreshDlg();
    }
}
