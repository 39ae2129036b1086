/*
 * One row of the leaderboard detail list. SetData stores a RankData and UpdateUI styles the row
 * from it: alliance rows show the alliance symbol instead of the player icon, dragon level rows
 * show the level, ranks 1 to 3 show a crown texture with background 0 to 2, and other ranks show
 * the number on alternating backgrounds 3 and 4. Clicking a row fetches alliance details and opens
 * the alliance dialog, or opens the player info popup for other entries. Clear releases the
 * textures built here and is called by the list before the row returns to the pool.
 */
using System.Collections;
using UI;
using DB;
using UnityEngine;
using Hashtable = System.Collections.Hashtable;

public class LeaderDetailItem : MonoBehaviour
{
    private const string ICON_FOLDER_PATH = "Texture/LeaderboardIcons/";
    private const string FIRST_CROWN_PATH = "icon_no1";
    private const string SECOND_CROWN_PATH = "icon_no2";
    private const string THIRD_CROWN_PATH = "icon_no3";

    public UITexture IconTexture;
    public UILabel Name;
    public UILabel Fighting;
    public UILabel rank;
    public UILabel Level;
    public UITexture texture;

    private long itemOrder;
    private long playerID;
    public AllianceSymbol symbol;
    public GameObject playerIcon;
    public UISprite[] bgs;
    private RankData _data;

    public void Clear()
    {
        BuilderFactory.Instance.Release(IconTexture);
        BuilderFactory.Instance.Release(texture);
    }

    public void SetData(RankData data)
    {
        _data = data;
        UpdateUI();
    }

    private void UpdateUI()
    {
        // Without data the row is left untouched.
        if (_data == null) return;
        // Cleared first so a reused row that showed a dragon level keeps no stale text.
        Level.text = string.Empty;
        if (_data is AllianceRankData)
        {
            if (playerIcon != null)
            {
                NGUITools.SetActive(symbol.gameObject, true);
                NGUITools.SetActive(playerIcon, false);
            }

        }
        else if (_data is DragonLevelRankData)
        {
            DragonLevelRankData dragonData = _data as DragonLevelRankData;
            Level.text = dragonData.DragonLevel.ToString();
        }
        else
        {
            if (symbol != null)
            {
                NGUITools.SetActive(symbol.gameObject, false);
                NGUITools.SetActive(playerIcon, true);
            }
        }

        // Defaults: rank label hidden, crown texture shown, every background hidden; exactly one
        // background is re-enabled below.
        int spriteIndex = 3;
        NGUITools.SetActive(rank.gameObject, false);
        NGUITools.SetActive(texture.gameObject, true);
        for(int i = 0; i < bgs.Length; i++)
        {
            NGUITools.SetActive(bgs[i].gameObject, false);
        }

        // The symbol is set for every entry type, whether or not it is visible.
        symbol.SetSymbols(_data.Symbol);

        if (_data.Rank == 1)
        {
            BuilderFactory.Instance.HandyBuild(texture, ICON_FOLDER_PATH + FIRST_CROWN_PATH, null);
            spriteIndex = 0;
        }
        else if (_data.Rank == 2)
        {
            BuilderFactory.Instance.HandyBuild(texture, ICON_FOLDER_PATH + SECOND_CROWN_PATH, null);
            spriteIndex = 1;
        }
        else if (_data.Rank == 3)
        {
            BuilderFactory.Instance.HandyBuild(texture, ICON_FOLDER_PATH + THIRD_CROWN_PATH, null);
            spriteIndex = 2;
        }
        else
        {
            NGUITools.SetActive(texture.gameObject, false);
            NGUITools.SetActive(rank.gameObject, true);
            rank.text = _data.Rank.ToString();
            spriteIndex = 3;
            // Backgrounds alternate by parity: rank 4 uses index 4, rank 5 uses index 3.
            if (_data.Rank % 2 == 0)
            {
                spriteIndex = 4;
            }
        }

        // When backgrounds are assigned there must be at least five, since the index reaches 4.
        if (bgs.Length > 0)
        {
            NGUITools.SetActive(bgs[spriteIndex].gameObject, true);
        }
        BuilderFactory.Instance.HandyBuild(IconTexture, _data.Image, null);
        Name.text = _data.Name;
        Fighting.text = Utils.FormatThousands(_data.Score.ToString());
    }

    public void OnItemClicked()
    {
        if (_data is AllianceRankData)
        {
            AllianceRankData rankData = _data as AllianceRankData;
            Hashtable postData = new Hashtable();
            postData["alliance_id"] = rankData.AllianceId;
            // The alliance dialog opens only after the request succeeds, reading the alliance from
            // DB_Alliance by id.
            MessageHub.inst.GetPortByAction("Alliance:getAllianceDetailInfo").SendRequest(postData, (bool ret, object data) =>
            {
                if (ret)
                {
                    AllianceJoinAndApplyDialog.Parameter param = new AllianceJoinAndApplyDialog.Parameter();
                    param.allianceData = DBManager.inst.DB_Alliance.Get(rankData.AllianceId);
                    // Players already in an alliance (id above 0) get a view-only dialog.
                    if (PlayerData.inst.allianceId > 0)
                        param.justView = true;
                    else
                        param.justView = false;
                    
                    UIManager.inst.OpenDlg("Alliance/AllianceJoinAndApplyDialog", param,
                                           true, true, true);
                }
            }, true);
        }else
        {
            // Non-alliance entries open the player info popup with this row's RankData.
            LeaderBoardPlayerInfo.LeaderBoardPlayerInfoParameter param = new LeaderBoardPlayerInfo.LeaderBoardPlayerInfoParameter();
            param.playerID = playerID;
            param.data = _data;
            UIManager.inst.OpenPopup("LeaderBoard/LeaderBoardPlayerInfo", param);
        }
    }
}
