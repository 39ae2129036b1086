/*
 * Shows the local player's own profile: name, alliance, kingdom, motto, power, kills, skill
 * points, alliance symbol, portrait, and bars for hero experience and spirit. OnShow redraws
 * everything and subscribes OnSecond to the per-second tick, which redraws only the bars so the
 * spirit recovery countdown keeps running; OnHide unsubscribes. The motto and rename popups redraw
 * the whole dialog when they close, and the other buttons open related dialogs.
 */
using UnityEngine;
using UI;
using I2.Loc;
using DB;

public class PlayerProfileDlg : Dialog
{
    /// <summary>
    /// The portrait texture path is this prefix followed by the portrait number, so portrait 3
    /// gives player_portrait_3.
    /// </summary>
    public const string IMAGE_PREFIX = "Texture/Hero/player_portrait_";

    public UILabel title;
    public PlayerProfileInfo info;
    public PlayerProfileSlider expSlider;
    public PlayerProfileSlider vitSlider;
    public AllianceSymbol mAllianceSymbol;
    public UITexture image;
    public UILabel btnLabel1;
    public UILabel btnLabel2;
    public UILabel recoverTimeLabel;

    public override void OnCreate(UIControler.UIParameter param)
    {
        InitUI();
    }

    public override void OnOpen(UIControler.UIParameter param)
    {
    }

    public override void OnShow(UIControler.UIParameter param)
    {
        base.OnShow(param);
        UpdateUI();
        // The subscription comes after the first UpdateUI, so the bars are drawn before the first
        // tick.
        Oscillator.Instance.secondEvent += OnSecond;
    }

    public override void OnHide(UIControler.UIParameter param)
    {
        Oscillator.Instance.secondEvent -= OnSecond;

        base.OnHide(param);
    }

    public void OnBackBtnClick()
    {
        UIManager.inst.BackToPreDlg();
    }

    public void OnCloseBtnClick()
    {
        UIManager.inst.CloseDlg();
    }

    public void OnMoreInfoClick()
    {
        // Opens the detail dialog with the local player's own uid, so it shows its self layout.
        UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail", new PlayerProfileDlgDetail.Parameter{uid = PlayerData.inst.uid});
    }

    public void OnSkillBtnClick()
    {
        UIManager.inst.OpenDlg("Talent/TalentTreeDlg");
    }

    public void OnBoostBtnClick()
    {
        Utils.PopUpCommingSoon();
    }

    public void OnChangeMottoBtnClick()
    {
        PlayerProfileChangeMottoPopup.Parameter parameter = new PlayerProfileChangeMottoPopup.Parameter { closeCallBack = UpdateUI };
        UIManager.inst.OpenPopup("PlayerProfileChangeMottoPopup", parameter);
    }

    public void OnRenameBtnClick()
    {
        PlayerProfileRenamePopup.Parameter parameter = new PlayerProfileRenamePopup.Parameter();
        parameter.closeCallBack = OnRenamePopupClose;
        UIManager.inst.OpenPopup("PlayerProfileRenamePopup", parameter);
    }

    private void OnRenamePopupClose()
    {
        UpdateUI();
    }

    private void UpdateUI()
    {
        UpdateHeroInfo();
        UpdateSymbol();
        UpdateTitle();
        UpdateSlider();

        UpdateImage();
    }

    private void InitUI()
    {
        // Only this label is set once; btnLabel1 is rewritten with skill points on each UpdateUI.
        btnLabel2.text = Utils.XLAT("player_profile_boost");
    }

    private void UpdateImage()
    {
        BuilderFactory.Instance.HandyBuild(image, IMAGE_PREFIX + PlayerData.inst.userData.portrait);
    }

    private void UpdateSlider()
    {
        //  Hero exp
        var heroData = DBManager.inst.DB_hero.Get(PlayerData.inst.uid);

        if (heroData != null)
        {
            // At level 0, with no max level configured, or at max level, the bar is shown full
            // with xp over xp, and no next-level requirement is read.
            if (heroData.level == 0 || ConfigManager.inst.DB_Hero_Point.MaxLevel == 0 || heroData.level == ConfigManager.inst.DB_Hero_Point.MaxLevel)
            {
                expSlider.slider.value = 1f;
                expSlider.contextLable.text = heroData.xp + "/" + heroData.xp;
            }
            else
            {
                // Progress is measured within the current level. For example, if this level needs
                // 100, the next needs 250 and xp is 175, the label reads 75/150 and the bar sits
                // at 0.5.
                int currentExp = ConfigManager.inst.DB_Hero_Point[heroData.level].ExperienceRequired;
                int nextExp = ConfigManager.inst.DB_Hero_Point[heroData.level + 1].ExperienceRequired;
                expSlider.slider.value = (float)(heroData.xp - currentExp) / (nextExp - currentExp);
                expSlider.contextLable.text = (heroData.xp - currentExp) + "/" + (nextExp - currentExp);
            }
        }

        // Hero sprit
        int spiritMax = 100;
        // Spirit max falls back to 100 when the config entry is missing.
        GameConfigInfo spiritMaxConfig = ConfigManager.inst.DB_GameConfig.GetData("spirit_max");
        if(spiritMaxConfig != null)
        {
            spiritMax = spiritMaxConfig.ValueInt;
        }

        int spiritRecoverSpeed = 0;
        // The base recovery speed is passed through the benefit calculation and rounded up; it
        // stays 0 when the base entry is missing.
        GameConfigInfo spiritRecoverSpeedCfg = ConfigManager.inst.DB_GameConfig.GetData("prop_spirit_recover_speed_base_value");
        if(spiritRecoverSpeedCfg != null)
        {
            spiritRecoverSpeed = spiritRecoverSpeedCfg.ValueInt;
            spiritRecoverSpeed = Mathf.CeilToInt((float)(ConfigManager.inst.DB_BenefitCalc.GetFinalData(spiritRecoverSpeed, "calc_spirit_recover_speed")));

        }

        // Without the lord's data, as for the exp bar above, the spirit bar is left as it is.
        if (heroData == null)
            return;
        vitSlider.contextLable.text = heroData.spirit + "/" + spiritMax;
        vitSlider.slider.value = (float)heroData.spirit / spiritMax;

        // Below max, the label shows the time left until spirit_recover_time on the server clock,
        // plus the rate; at or above max it shows only the rate.
        if (heroData.spirit < spiritMax)
        {
            recoverTimeLabel.text = "Full in " + Utils.FormatTime((int)(heroData.spirit_recover_time - NetServerTime.inst.ServerTimestamp), true) + " (1/" + (spiritRecoverSpeed) + " sec)";
        }
        else
        {
            recoverTimeLabel.text = "(1/" + spiritRecoverSpeed + Utils.XLAT("id_sec") + ")";
        }
    }

    private void OnSecond(int timestamp)
    {
        // Runs every second while the dialog is shown and redraws both bars, not just the
        // countdown.
        UpdateSlider();
    }

    public void OnSettingBtPress()
    {
        UIManager.inst.OpenDlg("SystemSettingDlg");
    }

    public void OnLeaderBoradBtPress()
    {
        UIManager.inst.OpenDlg("LeaderBoard/LeaderBoardDlg");
    }

    private void UpdateTitle()
    {
        title.text = ScriptLocalization.Get("player_profile_name");//Player Profile
    }

    // alliance
    private void UpdateSymbol()
    {
        DB.AllianceData allianceData = PlayerData.inst.allianceData;
        if (allianceData != null)
        {
            // The symbol is shown only while the player belongs to an alliance.
            mAllianceSymbol.gameObject.SetActive(true);
            mAllianceSymbol.SetSymbols(allianceData.allianceSymbolCode);
        }
        else
        {
            mAllianceSymbol.gameObject.SetActive(false);
        }
    }

    private void UpdateHeroInfo()
    {
        info.name.text = ScriptLocalization.Get("player_profile_playername") + ":";//"Player name:";
        info.nameValue.text = PlayerData.inst.userData.userName;

        info.alliance.text = ScriptLocalization.Get("player_profile_alliance") + ":";
        if (PlayerData.inst.allianceData != null)
        {
            info.allianceValue.text = PlayerData.inst.allianceData.allianceFullName;
        }
        else
        {
            info.allianceValue.text = "--";
        }
        info.kiongdom.text = ScriptLocalization.Get("player_profile_kingdom") + ":";
        // The kingdom name is a localization key built from the K coordinate of the player's city,
        // so K 12 looks up kingdom_name_12.
        info.kingdomValue.text = Utils.XLAT("kingdom_name_" + DBManager.inst.DB_City.GetByUid(PlayerData.inst.uid).cityLocation.K.ToString());

        info.motto.text = ScriptLocalization.Get("player_profile_motto") + ":";
        info.mottoValue.text = PlayerData.inst.userData.signature;

        info.power.text = ScriptLocalization.Get("player_profile_power") + ":";
        info.powerValue.text = PlayerData.inst.userData.power.ToString();

        info.kill.text = ScriptLocalization.Get("player_profile_kills") + ":";
        info.killValue.text = PlayerData.inst.userData.troopsKilled.ToString();

        DB.HeroData heroData = DBManager.inst.DB_hero.Get(PlayerData.inst.uid);
        // The skill-point label is left unchanged when hero data is missing.
        if (heroData != null)
        {
            this.btnLabel1.text = string.Format("{0} : {1}", Utils.XLAT("player_profile_skill_points"), heroData.skill_points);
        }
    }
}
