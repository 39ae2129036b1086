/*
 * Alliance trade dialog with two tabs: trade help requests and a member list grouped by rank. On
 * show it fetches alliance member info, then shows either a join panel (no alliance) or the pages.
 * Tabs are set up only when the city has a marketplace, and request types unlock by stronghold
 * level. Request rows are rebuilt from the alliance's trade records when the request tab opens,
 * when a request or cancel push arrives, and when the player's own request returns. Update polls
 * members' online status every 5 seconds and passes the result to the rank headers, which can be
 * expanded or collapsed per rank.
 */
using UnityEngine;
using DB;
using System.Collections;
using System.Collections.Generic;
using UI;

public class AllianceTradeDlg : Dialog {
	public GameObject mRequestsPage;
	public GameObject mMembersPage;

	public PageTabsMonitor mTabs;

	public GameObject mRequestItem;
	public GameObject mRequestBadge;
	public UIScrollView mRequestScrollView;
	public UITable mRequestTable;
	public GameObject mRequestBoxNormal;
	public GameObject mRequestBoxUsed;
	public GameObject mNoRequests;

	public PageTabsMonitor mRequestType;
	public UIButton mRequestBtn;

	public GameObject mMembersCompressed;
	public GameObject mMembersExpanded;
	public UIScrollView mMembersScrollView;
	public UITable		mMemberTable;
	public UIWidget		mMemberContainer;
	public AllianceHighLordPanel mHighLordPanel;
	public AllianceHighLordPanel mTempHighLordPanel;

	/// <summary>
	/// Request rows currently spawned; ClearData destroys them before each rebuild and on hide.
	/// </summary>
	private List<GameObject> m_RequestList = new List<GameObject>();
	/// <summary>
	/// Rank header rows on the member page; each one also receives online status updates.
	/// </summary>
	private List<IOnlineUpdateable> m_MemberList = new List<IOnlineUpdateable>();

	// Online
	private bool m_ShowDuke;
	/// <summary>
	/// Expand flags per rank, matching DisplayRank titles 4 (duke) down to 1 (vassal); true shows
	/// that rank's expanded header.
	/// </summary>
	private bool m_ShowBaron;
	private bool m_ShowKnight;
	private bool m_ShowVassal;

	/// <summary>
	/// Latest online-user list from the push callback; non-null means Update still has to apply it,
	/// after which it is reset to null.
	/// </summary>
	private List<long> m_Result;
	
	/// <summary>
	/// Seconds since the last online poll.
	/// </summary>
	private float m_OnlineUpdateTime;
	private List<long> m_ChannelList = new List<long>();

	public GameObject mJoinPanel;
	public GameObject mPagePanel;
	/// <summary>
	/// Two-phase polling. While no result is pending, every 5 seconds it collects each member's
	/// push channel id and asks PushManager who is online. On a frame after the callback has stored
	/// a result, it gives that list to every member row and clears it. The callback itself only
	/// stores the list.
	/// </summary>
	private void Update()
	{
		if (PlayerData.inst.allianceId == 0)
			return;

		if (m_Result == null) {
			m_OnlineUpdateTime += Time.deltaTime;
			
			if (m_OnlineUpdateTime >= 5) {
				m_OnlineUpdateTime = 0;
				
				DB.AllianceData myAlliance = DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
				DB.AllianceMembersContainer members = myAlliance.members;
				m_ChannelList.Clear();
				foreach (KeyValuePair<long, DB.AllianceMemberData> pair in members.datas) {
					DB.UserData userData = DBManager.inst.DB_User.Get(pair.Value.uid);
					m_ChannelList.Add(userData.channelId);
				}
				
				PushManager.inst.GetOnlineUsers(m_ChannelList, GetOnlineUsersCallback);
			}
		} else {
			int length = m_MemberList.Count;
			for (int i = 0; i < length; ++i) {
				m_MemberList[i].UpdateOnlineStatus(m_Result);
			}
			
			m_Result = null;
		}
	}

	void GetOnlineUsersCallback(List<long> result)
	{
		m_Result = result;
	}
	
	/// <summary>
	/// Push handlers for new and cancelled requests are added on create and removed in OnFinalize,
	/// not on show and hide.
	/// </summary>
	public override void OnCreate (UIControler.UIParameter orgParam = null)
	{
		if (mRequestBtn != null)
			mRequestBtn.isEnabled = true;

		MessageHub.inst.GetPortByAction("alliance_trade_help_request").AddEvent (OnReceiveRequest);
		MessageHub.inst.GetPortByAction("alliance_trade_help_cancel").AddEvent (OnCancelRequest);
	}

	public override void OnFinalize (UIControler.UIParameter orgParam = null)
	{
		MessageHub.inst.GetPortByAction("alliance_trade_help_request").RemoveEvent (OnReceiveRequest);
		MessageHub.inst.GetPortByAction("alliance_trade_help_cancel").RemoveEvent (OnCancelRequest);
	}

	public override void OnShow (UIControler.UIParameter orgParam = null)
	{
		base.OnShow (orgParam);

		// Badge, join panel and pages start hidden; InitializePage picks which panel to show once
		// the member info reply arrives.
		mRequestBadge.SetActive(false);
		mJoinPanel.SetActive(false);
		mPagePanel.SetActive(false);

		Hashtable postData = new Hashtable ();
		postData ["alliance_id"] = PlayerData.inst.allianceId;
		
		// InitializePage runs whatever the reply's success flag is.
		MessageHub.inst.GetPortByAction ("Alliance:getAllianceMemberInfo").SendRequest (postData, delegate(bool arg1, object arg2) {
			InitializePage();
		}, true);
	}

	public override void OnHide (UIControler.UIParameter orgParam)
	{
		base.OnHide (orgParam);

		// Hiding destroys the request rows; member rows stay until the member list is next
		// refreshed.
		ClearData();
	}

	void InitializePage()
	{
		if (PlayerData.inst.allianceId == 0) {
			mJoinPanel.SetActive(true);
			mPagePanel.SetActive(false);
		} else {
			mJoinPanel.SetActive(false);
			mPagePanel.SetActive(true);

			// Without a marketplace the page panel shows, but no tab handler is attached and no
			// tab is selected.
			if (CityManager.inst.GetHighestBuildingLevelFor("marketplace") > 0) {
				mRequestBadge.SetActive(false);
				mTabs.onTabSelected += OnTabSelected;
				mTabs.SetCurrentTab (0, true);

				RefreshRequests ();

				// Forces an online poll on the next Update.
				m_OnlineUpdateTime = 5;

				m_ShowDuke = false;
				m_ShowBaron = false;
				m_ShowKnight = false;
				m_ShowVassal = false;

				// Stronghold levels that unlock each resource; the defaults 0, 0, 10 and 15 apply
				// when the game config has no entry.
				int unlockFoodLevel = 0;
				int unlockWoodLevel = 0;
				int unlockOreLevel = 10;
				int unlockSilverLevel = 15;
				GameConfigInfo config = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_food");
				if (config != null)
					unlockFoodLevel = config.ValueInt;
				config = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_wood");
				if (config != null)
					unlockWoodLevel = config.ValueInt;
				config = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_ore");
				if (config != null)
					unlockOreLevel = config.ValueInt;
				config = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_silver");
				if (config != null)
					unlockSilverLevel = config.ValueInt;

				// Checks the thresholds from silver down and passes 4, 3, 2 or 1 for the first one
				// met; e.g. stronghold level 12 with the defaults fails silver (15), meets ore
				// (10) and passes 3. A level below the food threshold passes nothing.
				if (PlayerData.inst.CityData.mStronghold.mLevel >= unlockSilverLevel) {
					mRequestType.ShowButton (4);
				} else if (PlayerData.inst.CityData.mStronghold.mLevel >= unlockOreLevel) {
					mRequestType.ShowButton (3);
				} else if (PlayerData.inst.CityData.mStronghold.mLevel >= unlockWoodLevel) {
					mRequestType.ShowButton (2);
				} else if (PlayerData.inst.CityData.mStronghold.mLevel >= unlockFoodLevel) {
					mRequestType.ShowButton (1);
				}

			}
		}
	}

	public void OnJoin()
	{
		UIManager.inst.OpenDlg("Alliance/AllianceJoinDlg");
	}

	private void OnReceiveRequest (object data)
	{
		RefreshRequests();
	}

	private void OnCancelRequest (object data)
	{
		RefreshRequests();
	}

	private void ClearData()
	{
		// Unparents each row before Destroy, because Destroy takes effect only at the end of the
		// frame and a Reposition in the same frame would still see the row.
		foreach( GameObject obj in m_RequestList ) {
			obj.transform.parent = null;
			Destroy(obj);
		}

		m_RequestList.Clear();
	}

	/// <summary>
	/// Rebuilds every request row from the alliance's trade records, skipping expired ones by
	/// server time; e.g. expireTime 1000 at server time 940 leaves 60 seconds. It then counts the
	/// player's own requests and other members' requests separately.
	/// </summary>
	public void RefreshRequests() 
	{
		ClearData ();

		long myUID = PlayerData.inst.uid;

		int numMine = 0;
		int numOthers = 0;

		DB.AllianceData alliance = DBManager.inst.DB_Alliance.Get ( PlayerData.inst.allianceId );
		foreach( DB.AllianceTradeData data in alliance.trades.datas.Values ) {
			long jobId = data.identifier.jobId;
			long uid = data.identifier.uid;
			string resClass = data.resourceClass;
			long exptime = data.expireTime;
			long secleft = (exptime - NetServerTime.inst.ServerTimestamp);

			if( secleft <= 0 )
				continue;

			// 新建
			GameObject go = Utils.DuplicateGOB (mRequestItem);
			go.SetActive(true);

			m_RequestList.Add (go);

			// Any class other than wood, silver or ore, including food, is shown as food.
			CityManager.ResourceTypes resType = CityManager.ResourceTypes.FOOD;
			switch( resClass ) {
			case "wood":
				resType = CityManager.ResourceTypes.WOOD;
				break;
			case "silver":
				resType = CityManager.ResourceTypes.SILVER;
				break;
			case "ore":
				resType = CityManager.ResourceTypes.ORE;
				break;
			}
			// If filling the row throws, for example on a missing user or city record, the
			// exception is swallowed; the row keeps its prefab contents and is still counted.
			try
			{
				DB.UserData user = DB.DBManager.inst.DB_User.Get(uid);
				DB.CityData city = DB.DBManager.inst.DB_City.GetByUid(uid);
				go.GetComponent<AllianceTradeRequestItem>().SetDetails(jobId, uid, user.userName, user.PortraitIconPath, (int)user.power, resType, secleft, city.cityLocation);
			}
			catch
			{
			}

			if (uid == myUID)
				++numMine;
			else
				++numOthers;
		}
		
		mRequestTable.Reposition ();
		mRequestScrollView.ResetPosition ();
		
		// The normal request box shows only while the player has no live request of their own; the
		// badge counts only other members' requests.
		mRequestBoxNormal.SetActive (numMine == 0);
		mRequestBoxUsed.SetActive (numMine > 0);
		mRequestBadge.SetActive (numOthers > 0);
		mNoRequests.SetActive (numMine + numOthers == 0);

		SetRequestBadgeLabel (numOthers.ToString ());
	}

	/// <summary>
	/// Writes to the first label found under the badge, inactive labels included.
	/// </summary>
	private void SetRequestBadgeLabel(string text)
	{
		UILabel[] labels = mRequestBadge.GetComponentsInChildren<UILabel> (true);
		if (labels.Length > 0)
			labels [0].text = text;
	}

	/// <summary>
	/// Tab 0 hides the member page and rebuilds the requests; tab 1 hides the request page and lets
	/// ShowMemberPage decide whether to reload.
	/// </summary>
	public void OnTabSelected(int index)
	{
		switch (index) {
			case 0:
				mRequestsPage.SetActive(true);
				mMembersPage.SetActive(false);

				RefreshRequests();
				break;

			case 1:
				mRequestsPage.SetActive(false);
				ShowMemberPage();
				break;
		}
	}
	
	void ShowMemberPage()
	{
		// Reselecting the member tab while it is active does nothing; members reload only after
		// tab 0 has deactivated the page.
		if (mMembersPage.activeSelf == false) {
			mMembersPage.SetActive(true);
			mHighLordPanel.gameObject.SetActive(false);
			mTempHighLordPanel.gameObject.SetActive(false);
			ClearMembers();
			
			Hashtable postData = new Hashtable ();
			postData ["alliance_id"] = PlayerData.inst.allianceId;
			
			MessageHub.inst.GetPortByAction ("Alliance:getAllianceMemberInfo").SendRequest (postData, delegate(bool ret, object data) {
				if (ret) {
					RefreshMembers ();
				}
			}, true);
		}
	}

	public void OnCloseBtnPressed()
	{
		UIManager.inst.BackToPreDlg (null);
	}
	public void OnRequestBtnPressed()
	{
		// Maps the request-type selection to a resource class; any selection outside 0 to 3 sends
		// food.
		string resClass = "food";
		switch( mRequestType.selection ) {
		case 0:
			resClass = "food";
			break;
		case 1:
			resClass = "wood";
			break;
		case 2:
			resClass = "ore";
			break;
		case 3:
			resClass = "silver";
			break;
		}

		MessageHub.inst.GetPortByAction("Alliance:askForTradeHelp").SendRequest(Utils.Hash(
			"class", resClass), 
		                                                                          RequestCallback);
	}
	
	/// <summary>
	/// Parses the reply and, if it has a job_id whose job data holds a class, posts a chat trade
	/// message with that resource's language key. The request list is rebuilt afterwards in every
	/// case.
	/// </summary>
	private void RequestCallback(bool result, object orgData)
	{
		Hashtable data = null;
		DatabaseTools.CheckAndParseOrgData(orgData, out data);
		Debug.Log (Utils.Object2Json (orgData));

		if( data.ContainsKey("job_id") ) {
			long id = 0L;
			if( long.TryParse(data["job_id"].ToString(), out id) ) {
				JobHandle handler = JobManager.Instance.GetJob(id);
				if( handler != null ) {
					Debug.Log ("Job" + Utils.Object2Json(handler.Data));
					Hashtable item = handler.Data as Hashtable;
					if( item != null && item.ContainsKey("class") ) {
						string langTag = string.Empty;
						// An unknown class leaves langTag empty, and the chat message is still
						// sent.
						switch( item["class"].ToString() ) {
							case "food":
								langTag = "id_food";
								break;
							case "wood":
								langTag = "id_wood";
								break;
							case "ore":
								langTag = "id_ore";
								break;
							case "silver":
								langTag = "id_silver";
								break;
						}

						ChatMessageManager.SendTradeMessage(langTag);
					}
				}
			}
		}

		RefreshRequests ();
	}

	void ClearMembers()
	{
		foreach( IOnlineUpdateable member in m_MemberList) {
			// Unparented before Destroy for the same reason as in ClearData.
			member.gameObject.transform.parent = null;
			Destroy(member.gameObject);
		}
		
		m_MemberList.Clear();
	}
	
	/// <summary>
	/// Sets the high lord panel and counts members and online members per rank. After a 0.1 second
	/// delay it stacks one header per non-empty rank, duke (4) down to vassal (1), each placed at
	/// the running y.
	/// </summary>
	void RefreshMembers()
	{
		ClearMembers();

		// 头衔
		int totalDukes = 0;
		int	totalBarons = 0;
		int	totalKnights = 0;
		int	totalVassels = 0;
		int totalMembers = 0;


		int onlineDukes = 0;
		int onlineBarons = 0;
		int onlineKnights = 0;
		int onlineVassals = 0;
		int onlineMembers = 0;

		DB.AllianceData  myAlliance = DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);

		DB.AllianceMemberData highlord = myAlliance.GetHighLord ();	
		mHighLordPanel.SetDetails (highlord, SendMemberHelp);

		DB.AllianceMemberData templord = myAlliance.GetTempHighLord ();

		AllianceUtilities.CalculateMembers(myAlliance, out totalDukes, out totalBarons, out totalKnights, out totalVassels, out totalMembers,
		                                   out onlineDukes, out onlineBarons, out onlineKnights, out onlineVassals, out onlineMembers);

		Utils.ExecuteInSecs (0.1f, delegate {
			float ypos = 0.0f;
			ypos = DisplayRank(4, ypos, m_ShowDuke, onlineDukes, totalDukes);
			ypos = DisplayRank(3, ypos, m_ShowBaron, onlineBarons, totalBarons);
			ypos = DisplayRank(2, ypos, m_ShowKnight, onlineKnights, totalKnights);
			ypos = DisplayRank(1, ypos, m_ShowVassal, onlineVassals, totalVassels);
			
			mMemberTable.Reposition();
			mMembersScrollView.ResetPosition();
		});
	}
	
	/// <summary>
	/// Returns the y for the next header; e.g. starting at 0 with a 60-pixel duke header, barons
	/// start at -60. A rank with no members adds nothing and returns ypos unchanged. Only expanded
	/// headers receive SendMemberHelp.
	/// </summary>
	float DisplayRank(int title, float ypos, bool bExpand, int online, int total)
	{
		// 没有人就不显示了
		if (total == 0) {
			return ypos;
		}
		
		if (bExpand == false) {
			AllianceMemberHeader header = Utils.DuplicateGOB(mMembersCompressed).GetComponent<AllianceMemberHeader>();
			
			m_MemberList.Add(header);
			header.SetDetails(PlayerData.inst.allianceData, title, online, total);
			header.gameObject.SetActive(true);
			
			Utils.SetLPY(header.gameObject, ypos);
			Utils.SetLPX(header.gameObject, 0.0f);
			ypos -= header.GetComponent<UIWidget>().height;
		} else {
			AllianceMemberHeaderExpanded header = Utils.DuplicateGOB(mMembersExpanded).GetComponent<AllianceMemberHeaderExpanded>();
			
			m_MemberList.Add(header);
			header.SetDetails(PlayerData.inst.allianceData, title, online, total, SendMemberHelp);
			header.gameObject.SetActive(true);
			
			Utils.SetLPY(header.gameObject, ypos);
			Utils.SetLPX(header.gameObject, 0.0f);
			ypos -= header.GetComponent<UIWidget>().height;
		}
		
		return ypos;
	}
	
	/// <summary>
	/// The pressed button carries the AllianceMemberHeader, whose title chooses the rank flag; the
	/// list is then rebuilt rather than changed in place.
	/// </summary>
	public void OnExpandRank()
	{
		AllianceMemberHeader header = UIButton.current.GetComponent<AllianceMemberHeader>();
		switch (header.title) {
		case 4:
			m_ShowDuke = true;
			break;
		case 3:
			m_ShowBaron = true;
			break;
		case 2:
			m_ShowKnight = true;
			break;
		case 1:
			m_ShowVassal = true;
			break;
		}
		
		RefreshMembers ();
	}
	
	public void OnCollapseRank()
	{
		// The collapse button sits one level below the expanded header, so the header is read from
		// the button's parent.
		AllianceMemberHeaderExpanded header = UIButton.current.transform.parent.gameObject.GetComponent<AllianceMemberHeaderExpanded> ();
		switch (header.title) {
		case 4:
			m_ShowDuke = false;
			break;
		case 3:
			m_ShowBaron = false;
			break;
		case 2:
			m_ShowKnight = false;
			break;
		case 1:
			m_ShowVassal = false;
			break;
		}
		
		RefreshMembers ();
	}

	/// <summary>
	/// Opens the send-resources popup for a member using the player's highest marketplace level,
	/// raised to at least 1. Benefit_Value_2 becomes the tax percent, Benefit_Value_1 run through
	/// calc_trade_capacity becomes the maximum load, and the member's city location is the target.
	/// </summary>
	void SendMemberHelp(DB.AllianceMemberData member)
	{
		int lvl = CityManager.inst.GetHighestBuildingLevelFor ("marketplace");
		if (lvl < 1)
			lvl = 1;
		BuildingInfo buildInfo = ConfigManager.inst.DB_Building.GetData ("marketplace", lvl);

		DB.CityData city = DB.DBManager.inst.DB_City.GetByUid(member.uid);

		AllianceSendResources.Parameter parameter = new AllianceSendResources.Parameter();
		parameter.Uid = member.uid;
		parameter.TaxPercent = buildInfo.Benefit_Value_2;
		parameter.MaxResourceLoad = ConfigManager.inst.DB_BenefitCalc.GetFinalData((int)buildInfo.Benefit_Value_1, "calc_trade_capacity");
		parameter.TargetLocation = city.cityLocation;
		UIManager.inst.OpenPopup("AllianceSendTradePopup", parameter);
	}
}
