/*
 * Renders one entry of the alliance feed and handles taps on it. Init builds the localization key
 * "alliance_feed_" plus the entry's type, fills numbered parameters from the entry's data list,
 * formats its time, and picks an icon and background colour by type. OnClick sends "join" entries
 * to the members tab, lets higher-titled members edit the announcement, and moves any other entry
 * that has a position to that spot on the world map.
 */
using UnityEngine;
using I2.Loc;
using System.Collections.Generic;
using UI;

public class AllianceFeedComponent : ComponentRenderBase
{
    public UILabel time;
    public UISprite icon;
    public UILabel content;
    public UISprite backGroundParent;

    AllianceFeedComponentData d;

    /// <summary>
    /// Both maps must contain every feed type; an unlisted type throws KeyNotFoundException in
    /// Init.
    /// </summary>
    Dictionary<string,Color> typeBGMap = new Dictionary<string,Color>()
    {
        {"join",Utils.GetColorFromHex(0x76ccd9)},
        {"pillage",Utils.GetColorFromHex(0x7b7d9c)},
        {"leave",Utils.GetColorFromHex(0xa2a5dc)},
        {"announcement",Color.white}
    };

    Dictionary<string,string> typeSpriteMap = new Dictionary<string,string>()
    {
        {"join","icon_alliance_join"},
        {"pillage","icon_mail_pvp"},
        {"leave","icon_alliance_kick_out"},
        {"announcement","icon_chat_edit_welcome_message"}
    };

    public override void Init ()
    {
        base.Init ();

        d = data as AllianceFeedComponentData;

        string c = "alliance_feed_" + d.type;
        Dictionary<string,string> paras = new Dictionary<string,string>();

        if(d.data != null)
        {
            for(int i = 0 ; i < d.data.Count ; i++)
            {
                // Parameters are keyed by position: data ["Knights", 5] becomes {"0": "Knights",
                // "1": "5"}.
                paras.Add(i.ToString(),d.data[i].ToString());
            }
        }

        content.text = ScriptLocalization.GetWithPara(c,paras);
        // The time arrives as a string and must parse as a long.
        time.text = Utils.FormatTimeForMail(long.Parse(d.time));

        icon.spriteName = typeSpriteMap[d.type];
        backGroundParent.color = typeBGMap[d.type];
    }

    public void OnClick()
    {
        if(d.type == "join")
        {
            // The current dialog closes before AllianceDlg reopens on tab 1, the members tab.
            UIManager.inst.CloseDlg();
            AllianceDlg.Parameter parameter = new AllianceDlg.Parameter();
            parameter.selectedIndex = 1;
            UIManager.inst.OpenDlg("Alliance/AllianceDlg",parameter);
        }
        else if(d.type == "announcement")
        {
            DB.AllianceData allianceData = DB.DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
            // Editing is offered only to members whose title is 4 or higher.
            if(allianceData != null && allianceData.members.Get(PlayerData.inst.uid).title >= 4)
            {
                // When the popup hides, the label is reset to the announcement stored in
                // allianceData at that moment.
                UIManager.inst.OpenPopup("Alliance/AllianceChangePublicMessagePopup", new AllianceChangePublicMessagePopup.Parameter
                                             {
                    publicMessageChangeCallBack = () => content.text = allianceData.announcement
                });
            }
        }
        else if (d.pos != null)
        {
            // Expects the position table to hold k, x and y values whose text parses as int.
            GoToTargetPlace(int.Parse(d.pos["k"].ToString()), int.Parse(d.pos["x"].ToString()), int.Parse(d.pos["y"].ToString()));
        }
    }

    protected void GoToTargetPlace(int k, int x, int y)
    {
        // The target is stored first so the map can pick it up. The world map is loaded only when
        // the game is not already in PVP mode, and all UI is then closed so the map is visible.
        PVPMap.PendingGotoRequest = new Coordinate(k, x, y);
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
        {
            CitadelSystem.inst.OnLoadWorldMap();
        }
        UIManager.inst.CloseAllPopup();
        UIManager.inst.CloseDlg();
    }
}
