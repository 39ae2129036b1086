/*
 * Popup that shows one alliance's details from a leaderboard. OnOpen reads the alliance id from
 * its parameter and fills the name, power, member, rank and announcement labels. OnCloseBtnClicked
 * closes the popup through UIManager and then destroys its GameObject.
 */
using UnityEngine;
using UI;
using Datas;

public class LeaderBoardAllianceInfo : UI.Popup
{
	const string ALLIANCE_FLAG = "Texture/Alliance/alliance_flag";
	const string ALLIANCE_SHIELD = "Texture/Alliance/alliance_shield";
	const string ALLIANCE_PATTERN = "Texture/Alliance/alliance_pattern_bg";
	const string CROWN_PATH = "Texture/LeaderboardIcons/leaderboard_crown";

	public UITexture allianceTexture_Flag;
	public UITexture allianceTexture_Shield;
	public UITexture allianceTexture_Pattern;
	public UITexture crown;

	public UILabel allianceName;
	public UILabel alliancePower;
	public UILabel allianceMember;
	public UILabel allianceRank;
	public UIButton messageBtn;	//for messages
	public UIButton highloardBtn;	//for highloards
	public UIButton membersBtn;	//for members

	//for announcement
	public UILabel announcement;
	/// <summary>
	/// Alliance id taken from the open parameter; it feeds the name, member and announcement texts.
	/// </summary>
	long id;
	
	private void Clear()
	{
	}

	public override void OnOpen (UI.UIControler.UIParameter orgParam)
	{
		Clear ();
		base.OnOpen (orgParam);

		// The cast yields null for any other parameter type, and the next line would then throw,
		// so callers must pass a LeaderBoardAllianceInfoParameter.
		LeaderBoardAllianceInfoParameter parameter = orgParam as LeaderBoardAllianceInfoParameter;

		id = parameter.allianceID;
		string name = "LOL ALLIANCE_" + id;
		allianceName.text = name;

		int power = 2223456;
		alliancePower.text = power.ToString();

		string member = "Happy Member " + id;
		allianceMember.text = member;

		int rankThis = 18;
		int rankMax = 50;
		// Rank shows as current/maximum, so 18 and 50 give "18/50".
		allianceRank.text = rankThis.ToString() + '/' + rankMax.ToString();

		string announcementContent = "Annoucement" + id;
		announcement.text = announcementContent;
	}
	

	public void OnMessageBtnClicked()
	{

	}


	public void OnHighLordBtnClicked()
	{


	}

	public void OnMembersBtnClicked()
	{

	}	

	public void OnCloseBtnClicked ()
	{
		Clear ();
		// The popup is unregistered from UIManager before its GameObject is destroyed.
		UIManager.inst.ClosePopup (ID);
		GameObject.Destroy(base.gameObject);
	}

	public class LeaderBoardAllianceInfoParameter : UI.Popup.PopupParameter
	{
		public long allianceID;
	}
}
