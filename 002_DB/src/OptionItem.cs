/*
 * Leaderboard category entry. SetInfo picks an icon and a localized title for a category id. A
 * click opens LeaderBoardDetailDlg with the server method, the request parameters and the title
 * for that category. Ids 0 and 1 are alliance boards and use the alliance method with the player's
 * alliance id, while the rest use the player method. ResultHandler turns a server reply into
 * RankData lists, with CreateRankData choosing an alliance or player row for each entry.
 */
using UnityEngine;
using UI;
using System.Collections;
using I2.Loc;
using System.Collections.Generic;
using DB;
using System.Collections;

public class OptionItem : MonoBehaviour {
	const string ICON_FOLDER_PATH = "Texture/LeaderboardIcons/";
	/// <summary>
	/// Category ids are not in screen order: dragon level is 3 and player troops killed is 4.
	/// SendRequest relies on the alliance ids being below 2.
	/// </summary>
	public const int CATEGORY_ALLIANCE_POWER = 0;
	public const int CATEGORY_ALLIANCE_TROOPS_KILLED = 1;
	public const int CATEGORY_PLAYER_POWER = 2;
	public const int CATEGORY_PLAYER_TROOPS_KILLED = 4;
	public const int CATEGORY_DRAGON_LEVEL = 3;
	public const int CATEGORY_STRONGHOLD = 5;
	public const int CATEGORY_MAX = 6;
	public UITexture optIconTexture;
	public UILabel optText;
	int optItemID;
	string title;
	public void Clear(){
		BuilderFactory.Instance.Release((UIWidget)optIconTexture);
		NGUITools.SetActive(gameObject, false);
	}
	public void SetInfo(int id){
		optItemID = id;
		// An id outside these cases leaves the icon and label as they were.
		switch(optItemID){
			case CATEGORY_ALLIANCE_POWER:
				BuilderFactory.Instance.HandyBuild(optIconTexture, ICON_FOLDER_PATH+ "icon_alliance_power",null);
				optText.text = ScriptLocalization.Get("leaderboards_uppercase_alliance_power", false);
			break;
			case CATEGORY_ALLIANCE_TROOPS_KILLED:
				BuilderFactory.Instance.HandyBuild(optIconTexture, ICON_FOLDER_PATH + "icon_alliance_troops_killed",null);
				optText.text = ScriptLocalization.Get("leaderboards_uppercase_alliance_kills", false);
			break;
			case CATEGORY_PLAYER_POWER:
				BuilderFactory.Instance.HandyBuild(optIconTexture, ICON_FOLDER_PATH + "icon_individual_power",null);
				optText.text = ScriptLocalization.Get("leaderboards_uppercase_individual_power", false);
			break;
			case CATEGORY_PLAYER_TROOPS_KILLED:
				BuilderFactory.Instance.HandyBuild(optIconTexture, ICON_FOLDER_PATH + "icon_individual_troops_killed",null);
				optText.text = ScriptLocalization.Get("leaderboards_uppercase_individual_kills", false);
			break;
			case CATEGORY_STRONGHOLD:
				BuilderFactory.Instance.HandyBuild(optIconTexture, ICON_FOLDER_PATH + "icon_stronghold_level",null);
				optText.text = ScriptLocalization.Get("leaderboards_uppercase_stronghold", false);
			break;
			case CATEGORY_DRAGON_LEVEL:
				BuilderFactory.Instance.HandyBuild(optIconTexture, ICON_FOLDER_PATH + "icon_individual_dragon_Lv",null);
				optText.text = ScriptLocalization.Get("leaderboards_uppercase_dragon_level", false);
			break;
			default:
			break;
		}

	}
	public void OnOptionItemClicked(){
		SendRequest();
	}
	void SendRequest(){
		string apiString = "Player:loadUserLeaderboard";
		Hashtable needParam = new Hashtable();
		string category = string.Empty;
		// Only ids 0 and 1 (alliance power and kills) take this branch, which swaps to the
		// alliance method and adds the player's alliance id.
		if(optItemID < 2){
			apiString = "Alliance:loadAllianceLeaderboard";
			needParam.Add("alliance_id", PlayerData.inst.allianceId);
		}
		switch(optItemID){
			// Alliance and player boards share the "power" and "troops_killed" category keys; the
			// method string tells them apart.
			case CATEGORY_ALLIANCE_POWER:
				category = "power";
			break;
			case CATEGORY_ALLIANCE_TROOPS_KILLED:
				category = "troops_killed";
			break;
			case CATEGORY_PLAYER_POWER:
				category = "power";
			break;
			case CATEGORY_PLAYER_TROOPS_KILLED:
				category = "troops_killed";
			break;
			case CATEGORY_DRAGON_LEVEL:
				category = "dragon";
			break;
			case CATEGORY_STRONGHOLD:
				category = "stronghold_level";
			break;
		}
		needParam.Add("category", category);
		LeaderBoardDetailDlg.LeaderBoardDetailDlgParamer param = new LeaderBoardDetailDlg.LeaderBoardDetailDlgParamer();
		param.method = apiString;
		param.param = needParam;
		param.optItemID = optItemID;
		// The title is the label text set by SetInfo, so SetInfo must run before a click.
		param.title = optText.text;
		UIManager.inst.OpenDlg("LeaderBoard/LeaderBoardDetailDlg", param, true, true, true);
	}
	void ResultHandler(bool success, object result){
		if(success){
			LeaderBoardDetailDlg.LeaderBoardDetailDlgParamer param = new LeaderBoardDetailDlg.LeaderBoardDetailDlgParamer();
			param.optItemID = optItemID;
			param.datas = ParseData(result as Hashtable);
			// Built from the reply's "mine" entry, and null when the reply has none.
			param.current = GetCurrentRankData(result as Hashtable, param.datas);
			param.title = optText.text;
			UIManager.inst.OpenDlg("LeaderBoard/LeaderBoardDetailDlg", param, true, true, true);
		}
	}
	RankData GetCurrentRankData(Hashtable sources, List<RankData> allRankData){
		if(!sources.ContainsKey("mine")){
			return null;
		}
		RankData data = CreateRankData(sources["mine"] as Hashtable);
		return data;
	}
	List<RankData> ParseData(Hashtable sources){
		List<RankData> datas = new List<RankData>();
		// A reply without "ranks" yields an empty list, not null.
		if(sources.ContainsKey("ranks")){
			ArrayList ranks = sources["ranks"] as ArrayList;
			for(int i = 0; i < ranks.Count; i++){
				RankData data = CreateRankData(ranks[i] as Hashtable);
				datas.Add(data);
			}
		}
		return datas;
	}
	RankData CreateRankData(Hashtable source){
		RankData data = null;
		// An "alliance_id" key marks an alliance row, which then also needs "lang" and "member".
		// Any other row is read as a player row that needs "portrait".
		if(source.ContainsKey("alliance_id")){
			data = new AllianceRankData(){
				AllianceId = int.Parse(source["alliance_id"].ToString()),
				Lang = source["lang"].ToString(),
				Member = int.Parse(source["member"].ToString())
			};
		}else{
			data = new PlayerRankData(){
				Portrait = int.Parse(source["portrait"].ToString())
			};
		}
		// Name, score and rank are required for both kinds of row; a missing key or non-numeric
		// text throws here.
		data.Name = source["name"].ToString();
		data.Score = long.Parse(source["score"].ToString());
		data.Rank = int.Parse(source["rank"].ToString());
		if(source.ContainsKey("uid")){
			data.UID = source["uid"].ToString();
		}
		if(source.ContainsKey("tag")){
			// A row with "tag" must also carry "symbol_code".
			data.Tag = source["tag"].ToString();
			data.Symbol = int.Parse(source["symbol_code"].ToString());
		}
		return data;
	}
}
