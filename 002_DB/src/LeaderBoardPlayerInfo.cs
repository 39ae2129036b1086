/*
 * Popup for one leaderboard entry: it fills the name, alliance tag and symbol, a power or score
 * value and the portrait from the RankData in its parameter, and offers block or unblock, profile
 * lookup and mail. The block label follows whether the entry's UID is in the contacts blocking
 * list, and the server callbacks flip it only on success. Lookup and mail open another dialog and
 * then close this popup, releasing the portrait texture.
 */
using System;
using System.Collections.Generic;
using UI;
using DB;
using I2.Loc;
using UnityEngine;

public class LeaderBoardPlayerInfo : Popup 
{
    public class LeaderBoardPlayerInfoParameter : UI.Popup.PopupParameter
    {
        public long playerID;
        public RankData data;
    }

    private const string CROWN_PATH = "Texture/LeaderboardIcons/profile_leaderboards_crown_small";
    private const string PLAYER_ICON_PATH = "Texture/PlayerIcon/";
    private const string ALLIANCE_ICON_PATH = "Texture/Alliance_Symbol/";
    public UILabel title;
    public UITexture crown;
    public UITexture playerIcon;
    public UITexture allianceIcon;
    public UILabel allianceName;
    public UILabel playerName;
    public UILabel playerPower;
    public UIButton blockBtn;
    public UIButton lookupBtn;
    public UIButton emailBtn;
    public UILabel blockLabel;
    public AllianceSymbol symbol;
    private long id;

    private RankData _data;

    void Clear()
    {
        BuilderFactory.Instance.Release(playerIcon);
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        // Releases any portrait texture built by an earlier open before a new one is built below.
        Clear();
        base.OnOpen(orgParam);

        LeaderBoardPlayerInfoParameter param = orgParam as LeaderBoardPlayerInfoParameter;
        // The parameter must be a LeaderBoardPlayerInfoParameter carrying a RankData, since its
        // fields are read without checks.
        id = param.playerID;
        
        _data = param.data;

        if(_data.Tag != null)
        {
            allianceName.text =  _data.Tag;
        }else
        {
            allianceName.text = string.Empty;
        }

        playerName.text = _data.Name;
        
        long value = _data.Score;
        // The UID must parse as a long; it is the key for the blocking lookup.
        long uid = long.Parse(_data.UID);
        // Player entries show their Power; any other entry type shows its Score.
        if (_data is PlayerRankData)
        {
            PlayerRankData data = _data as PlayerRankData;
            value = data.Power;
        }
        playerPower.text = value.ToString();
        BuilderFactory.Instance.HandyBuild(playerIcon, _data.Image, null);

        if (!DB.DBManager.inst.DB_Contacts.blocking.Contains(uid))
        {
            blockLabel.text = ScriptLocalization.Get("lord_details_uppercase_block_button", false);
        }else
        {
            blockLabel.text = ScriptLocalization.Get("lord_details_uppercase_unblock_button", false);
        }

        NGUITools.SetActive(blockBtn.gameObject, false);
        // The alliance symbol is shown only when the entry has a non-empty tag.
        NGUITools.SetActive(symbol.gameObject, false);
        if (!string.IsNullOrEmpty(_data.Tag))
        {
            NGUITools.SetActive(symbol.gameObject, true);
            symbol.SetSymbols(_data.Symbol);
        }
    }

    public void OnBlockBtnClicked()
    {
        long uid = long.Parse(_data.UID);

        // Blocks or unblocks depending on the current blocking list, so one button toggles both
        // ways.
        if (!DB.DBManager.inst.DB_Contacts.blocking.Contains(uid))
        {
            ContactManager.BlockUser(uid, BlockCallBack);
        }else
        {
            ContactManager.UnblockUser(uid, UnBlockCallBack);
        }
    }

    private void BlockCallBack(bool success, object result)
    {
        // The label changes only after the server confirms; on failure it keeps its text.
        if (success == true)
        {
            blockLabel.text = ScriptLocalization.Get("lord_details_uppercase_unblock_button", false);
        }
    }

    private void UnBlockCallBack(bool success, object result)
    {
        if (success == true)
        {
            blockLabel.text = ScriptLocalization.Get("lord_details_uppercase_block_button", false);
        }
    }

    public void OnLookUpBtnClicked()
    {
        long uid = long.Parse(_data.UID);
        UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail", 
                            new PlayerProfileDlgDetail.Parameter() { uid = uid }, 
                            true, 
                            true,
                            true);
        // The popup closes right after the profile dialog is opened.
        OnCloseBtnClicked();
    }

    public void OnEmailBtnClicked()
    {
        List<string> mailTo = new List<string>();
        // The mail recipient is the entry's OrginName rather than its displayed Name.
        mailTo.Add(_data.OrginName);
        UIManager.inst.OpenDlg("Mail/MailComposeDlg", new MailComposeDlg.Parameter() { recipents = mailTo }, true,true,true);
        OnCloseBtnClicked();
    }

    public void OnCloseBtnClicked()
    {
        Clear();
        UIManager.inst.ClosePopup(ID);
    }
}
