/*
 * Shows the profile of any user by uid, with a self layout for the local player and an other
 * layout for everyone else. OnOpen keeps the uid. OnShow sends two server requests: the profile
 * answer rebuilds the statistics table, and a successful basic-info answer redraws the header,
 * symbol, portrait and action buttons from the local user and alliance stores. UpdateState, run in
 * OnShow and at the start of UpdateUI, picks the scroll view and table that UpdateTable and
 * UpdateHeroInfo write into. OnHide clears the click handlers that UpdateBtns adds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;
using I2.Loc;
using DB;

public class PlayerProfileDlgDetail : Dialog
{
    private const string IMAGE_PRE = "Texture/Hero/player_portrait_";
    public class Parameter : Dialog.DialogParameter
    {
        /// <summary>
        /// This is the user whose profile is shown; comparing it with the local player's uid picks
        /// the layout.
        /// </summary>
        public long uid;
    }

    /*---Properties---*/
    public UILabel title;
    public PlayerProfileInfo info;
    public AllianceSymbol mAllianceSymbol;
    public UITexture image;

    public UIScrollView scrollViewSelf;
    public UIScrollView scrollViewOther;
    public UITable detailTableSelf;
    public UITable detailTableOhter;
    public GameObject otherView;
    public GameObject selfView;

    public UIButton btn1;
    public UILabel btnLabel1;
    public UIButton btn2;
    public UILabel btnLabel2;
    public UIButton btn3;
    public UILabel btnLabel3;
    public UIButton btn4;
    public UILabel btnLabel4;

    /// <summary>
    /// Inactive templates that are cloned for rows and section titles; UpdateTable keeps them when
    /// it clears the table.
    /// </summary>
    public Icon contentTemplate;
    public Icon titleTemplate;

    public PlayerProfileDetailEquipmentPanel equipmentPanel;
    /*---Private Variables---*/
    private long uid;
    /// <summary>
    /// UpdateState points these at the self or other pair; they are null until it runs.
    /// </summary>
    private UIScrollView scrollView;
    private UITable detailTable;

    /*---Override---*/
    public override void OnOpen(UIControler.UIParameter param)
    {
        Parameter p = param as Parameter;
        // The uid is kept for OnShow and for every later lookup in this dialog.
        uid = p.uid;
    }

    public override void OnShow(UIControler.UIParameter param)
    {
        base.OnShow(param);
        SendMsg(uid);
        LoadUserBasicInfo(uid);
        UpdateState();
    }

    public override void OnHide(UIControler.UIParameter param)
    {
        base.OnHide(param);
        btn1.onClick.Clear();
        btn2.onClick.Clear();
        btn3.onClick.Clear();
        btn4.onClick.Clear();
    }

    public void OnBackBtnClick()
    {
        UIManager.inst.BackToPreDlg();
    }

    public void OnCloseBtnClick()
    {
        UIManager.inst.CloseDlg();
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

    public void OnChangePortraitClick()
    {
        UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileChangePortraitDlg");
    }

    public void OnChangeMottoBtnClick()
    {
        PlayerProfileChangeMottoPopup.Parameter parameter = new PlayerProfileChangeMottoPopup.Parameter { closeCallBack = UpdateUI };
        UIManager.inst.OpenPopup("PlayerProfileChangeMottoPopup", parameter);
    }

    private void UpdateUI()
    {
        UpdateState();
        UpdateHeroInfo();
        UpdateTitle();
        UpdateSymbol();
        UpdateImage();

        UpdateBtns();
    }
    private void UpdateState()
    {
        otherView.SetActive(uid != PlayerData.inst.uid);
        selfView.SetActive(uid == PlayerData.inst.uid);
        // The local player gets the self view and its table; any other uid gets the other view and
        // table.
        if(uid == PlayerData.inst.uid)
        {
            otherView.SetActive(false);
            selfView.SetActive(true);
            scrollView = scrollViewSelf;
            detailTable = detailTableSelf;
        }
        else
        {
            otherView.SetActive(true);
            selfView.SetActive(false);
            scrollView = scrollViewOther;
            detailTable = detailTableOhter;
        }
    }

    private void UpdateBtns()
    {
        DB.UserData userData = DBManager.inst.DB_User.Get(uid);
        // btn1 starts enabled and is disabled only in the branches below.
        btn1.isEnabled = true;
        // If the target is in the viewer's alliance, the button opens the alliance dialog; if the
        // target is in another alliance, it shows that alliance's details. If the target has no
        // alliance but the viewer does, it invites, allowed only at member title 4 or above; if
        // neither has an alliance, it stays disabled.
        if(userData.allianceId != 0)
        {
            
            if (userData.allianceId == PlayerData.inst.allianceId)
            {
                btn1.onClick.Add(new EventDelegate(OnAllianceBtnClick));
            }
            else
            {
                btn1.onClick.Add(new EventDelegate(OnOtherAllianceBtnClick));
            }

            btnLabel1.text = Utils.XLAT("id_uppercase_alliance");
        }
        else if(PlayerData.inst.allianceId != 0)
        {

            var allianceMemberData = PlayerData.inst.allianceData.members.Get(PlayerData.inst.uid);
            if (allianceMemberData.title >= 4)
            {
                btn1.onClick.Add(new EventDelegate(OnInviteAllianceBtnClick));
            }
            else
            {
                btn1.isEnabled = false;
            }
            btnLabel1.text = Utils.XLAT("player_profile_alliance_invite");
        }
        else
        {
            btn1.isEnabled = false;
            btnLabel1.text = Utils.XLAT("id_uppercase_alliance");
        }
        // The comment, mail and manage handlers are added every time, whoever the target is.
        btnLabel2.text = Utils.XLAT("player_profile_comment");
        btn2.onClick.Add(new EventDelegate(OnCommentBtnClick));
        btnLabel3.text = Utils.XLAT("player_profile_mail");
        btn3.onClick.Add(new EventDelegate(OnMailBtnClick));
        btnLabel4.text = Utils.XLAT("player_profile_manage");
        btn4.onClick.Add(new EventDelegate(OnManagerBtnClick));
    }

    private void UpdateTable(Hashtable args)
    {
        // Children are walked backwards, destroying clones and keeping the templates. Each clone
        // is deactivated first so it disappears at once, because Destroy only takes effect at the
        // end of the frame.
        for (int i = detailTable.transform.childCount - 1; i >= 0; i--)
        {
            GameObject old = detailTable.transform.GetChild(i).gameObject;
            if (old != contentTemplate.gameObject && old != titleTemplate.gameObject)
            {
                old.SetActive(false);
                UnityEngine.Object.Destroy(old);
            }
        }
        // The self view gets combat stats and power from the server answer plus four config-only
        // categories; other users show combat stats only.
        if(uid == PlayerData.inst.uid)
        {
            AddBacicPlayerprofileInfo("combat_stats", args);
            AddBacicPlayerprofileInfo("power", args);
            AddPlayerprofileInfo("military");
            AddPlayerprofileInfo("resource");
            AddPlayerprofileInfo("city_development");
            AddPlayerprofileInfo("city_defense");
        }else
        {
            AddBacicPlayerprofileInfo("combat_stats",args);
        }
        detailTable.Reposition();
    }

    private void AddBacicPlayerprofileInfo(string category,Hashtable args)
    {
        AddInfoTitle(category);
        var list = ConfigManager.inst.DB_PlayerProfile.GetPlayerProfileInfoByCategory(category);
        // Rows are sorted by the config's order field, ascending.
        list.Sort((ConfigPlayerProfileInfo x, ConfigPlayerProfileInfo y) =>
        {
            return x.oder.CompareTo(y.oder);
        });
        for (int i = 0; i < list.Count; i++)
        {
            ConfigPlayerProfileInfo info = list[i];
            var child = NGUITools.AddChild(detailTable.gameObject, contentTemplate.gameObject);
            child.SetActive(true);
            // The value is the server's value under the row's ID, or the ID text itself when the
            // answer does not contain that key.
            child.GetComponent<Icon>().FeedData(new IconData(null, new string[] { info.Name, args.ContainsKey(info.ID) ? args[info.ID].ToString() : info.ID }));
        }

        // The kill count comes from this answer, because UpdateHeroInfo writes only the kills
        // label.
        if (this.info.killValue != null && args.ContainsKey("troops_killed"))
        {
            this.info.killValue.text = args["troops_killed"].ToString();
        }
            
    }
    private void AddPlayerprofileInfo(string category)
    {
        AddInfoTitle(category);
        AddInfoByCategory(category);
    }

    private void AddInfoByCategory(string category)
    {

        var list = ConfigManager.inst.DB_PlayerProfile.GetPlayerProfileInfoByCategory(category);
        list.Sort((ConfigPlayerProfileInfo x, ConfigPlayerProfileInfo y) =>
        {
            return x.oder.CompareTo(y.oder);
        });
        for (int i = 0; i < list.Count; i++)
        {
            ConfigPlayerProfileInfo info = list[i];
            var child = NGUITools.AddChild(detailTable.gameObject, contentTemplate.gameObject);
            child.SetActive(true);
            // These categories show the config's own display text and no server values.
            child.GetComponent<Icon>().FeedData(new IconData(null, new string[] { info.Name, info.DisplayContent }));
        }
    }

    private void AddInfoTitle(string title)
    {
        var child = NGUITools.AddChild(detailTable.gameObject, titleTemplate.gameObject);
        child.SetActive(true);
        // The title is the localized key lord_details_{category}_subtitle, so military looks up
        // lord_details_military_subtitle.
        child.GetComponent<Icon>().FeedData(new IconData(null, new string[] { Utils.XLAT(string.Format("lord_details_{0}_subtitle", title)) }));
    }

    private void UpdateImage()
    {
        DB.UserData userdata = DBManager.inst.DB_User.Get(uid);

        // A negative portrait number leaves the image as it was.
        if (userdata.portrait >= 0)
        {
            BuilderFactory.Instance.HandyBuild(image, userdata.PortraitPath);
        }
    }

    private void UpdateTitle()
    {
        title.text = ScriptLocalization.Get("player_profile_name");//Player Profile
    }

    // alliance
    private void UpdateSymbol()
    {
        DB.UserData userdata = DBManager.inst.DB_User.Get(uid);
        // The symbol is hidden when the alliance store has no entry for the user's alliance id.
        DB.AllianceData allianceData = DBManager.inst.DB_Alliance.Get(userdata.allianceId);
        if (allianceData != null)
        {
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
        DB.UserData userData = DBManager.inst.DB_User.Get(uid);
        equipmentPanel.SetData(userData);

        DB.AllianceData allianceData = DBManager.inst.DB_Alliance.Get(userData.allianceId);

        info.name.text = ScriptLocalization.Get("player_profile_playername") + ":";//"Player name:";
        info.nameValue.text = userData.userName;

        info.alliance.text = ScriptLocalization.Get("player_profile_alliance") + ":";
        if (allianceData != null)
        {
            info.allianceValue.text = allianceData.allianceFullName;
        }
        else
        {
            info.allianceValue.text = "--";
        }
        info.kiongdom.text = ScriptLocalization.Get("player_profile_kingdom") + ":";
        // The kingdom is taken from the local player's city, not the viewed user's.
        info.kingdomValue.text = Utils.XLAT("kingdom_name_" + DBManager.inst.DB_City.GetByUid(PlayerData.inst.uid).cityLocation.K.ToString());

        info.motto.text = ScriptLocalization.Get("player_profile_motto") + ":";
        info.mottoValue.text = userData.signature;

        info.power.text = ScriptLocalization.Get("player_profile_power") + ":";
        info.powerValue.text = userData.power.ToString();

        info.kill.text = ScriptLocalization.Get("player_profile_kills") + ":";

        // This relies on UpdateState having already chosen scrollView.
        scrollView.ResetPosition();
        
    }

    private void SendMsg(long uid)
    {
        HubPort profilePort = MessageHub.inst.GetPortByAction("player:loadUserProfile");
        Hashtable postData = new Hashtable();
        // The request carries both the viewer's and the target's uid, plus the target's city id,
        // or 0 when the local city store has none for them.
        postData["uid"] = PlayerData.inst.uid;
        postData["target_uid"] = uid;
        CityData city = DBManager.inst.DB_City.GetByUid(uid);
        postData["target_city_id"] = city == null ? 0 : city.cityId;
        profilePort.SendRequest(postData, OnProfileLoaded);
    }

    private void LoadUserBasicInfo(long uid)
    {
        HubPort profilePort = MessageHub.inst.GetPortByAction("Player:loadUserBasicInfo");
        Hashtable postData = new Hashtable();
        postData["target_uid"] = uid;
        profilePort.SendRequest(postData, OnBasicInfoLoaded);
    }

    private void OnProfileLoaded(bool result, object args)
    {
        // A failed answer leaves the table as it was.
        if (result)
        {
            Hashtable data = args as Hashtable;
            UpdateTable(data);
        }
    }

    private void OnBasicInfoLoaded(bool result, object args)
    {
        // UpdateUI runs only on success, so a failed basic-info request leaves the header and
        // buttons untouched.
        if (result)
        {
            UpdateUI();
        }
    }

    private void OnAllianceBtnClick()
    {
        UIManager.inst.OpenDlg("Alliance/AllianceDlg");
    }

    private void OnOtherAllianceBtnClick()
    {
        DB.UserData userData = DBManager.inst.DB_User.Get(uid);

        Hashtable data = new Hashtable();
        data["alliance_id"] = userData.allianceId;
        // The alliance details are requested first; on success, the dialog takes the alliance from
        // the local store, and justView is set when the viewer already has an alliance.
        MessageHub.inst.GetPortByAction("Alliance:getAllianceDetailInfo").SendRequest(data, (ret, detailData) =>
        {
            if (ret)
            {
                AllianceJoinAndApplyDialog.Parameter p = new AllianceJoinAndApplyDialog.Parameter();
                p.allianceData = DBManager.inst.DB_Alliance.Get(userData.allianceId);
                p.justView = PlayerData.inst.allianceId > 0;
                UIManager.inst.OpenDlg("Alliance/AllianceJoinAndApplyDialog", p);
            }
        });
    }

    private void OnManagerBtnClick()
    {
        Utils.PopUpCommingSoon();
    }

    private void OnMailBtnClick()
    {
        DB.UserData userData = DBManager.inst.DB_User.Get(uid);

        // Opens mail composition addressed to the viewed user's name.
        PlayerData.inst.mail.ComposeMail(new List<string> { userData.userName });
    }

    private void OnInviteAllianceBtnClick()
    {
        AllianceInviteConfirmPopup.Parameter p = new AllianceInviteConfirmPopup.Parameter();
        // The popup receives the viewed user's uid as the invitee.
        p.uid = uid;
        UIManager.inst.OpenPopup("Alliance/AllianceInviteConfirmPopup", p);
    }

    private void OnCommentBtnClick()
    {
        Utils.PopUpCommingSoon();
    }
}
