/*
 * Drives the game through its real UI against a seeded test server to check alliance features: the
 * news feed, asking for help on a research timer, the war log, and, under a second seed, a plain
 * member leaving and usurping. Each test enters the city through BootTests.InTheCity, taps widgets
 * with UICamera.Tap and waits on conditions with BootTests.Until before it asserts on labels or on
 * the request body that CityJobTests.Sent captures. AtHome is the shared entry: it opens the
 * alliance dialog from the HUD and hands it over once the overview is filled. Both classes sit in
 * the PlayerLoop collection, so xUnit never runs them at the same time as other tests that drive
 * the same static player loop.
 */
using System;
using System.Collections;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The alliance seed's jobs that the home's buttons, the research timer's help button and the war
	// room's log button reach: the news feed, asking for help, the war log.
	[Collection("PlayerLoop")]
	public class AllianceActivityJobTests : IClassFixture<AllianceSeedFixture>
	{
		/// <summary>
		/// xUnit creates this fixture once for the class and hands the same instance to every test
		/// in it, so the seeded server lives across the class's tests.
		/// </summary>
		readonly AllianceSeedFixture server;

		public AllianceActivityJobTests(AllianceSeedFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// The dialog opens before its data arrives, so it waits for the alliance name before
		/// calling check; a check that ran earlier would read empty labels. It is internal so that
		/// the member tests can reuse it with their own fixture.
		/// </summary>
		internal static void AtHome(GameServerFixture server, Action<AllianceDlg> check)
		{
			BootTests.InTheCity(server, () =>
			{
				Assert.True(UICamera.Tap(UI.UIManager.inst.publicHUD.mAllianceBtn));
				AllianceDlg dlg = AllianceTests.Opened<AllianceDlg>();
				BootTests.Until(() => dlg.mOverviewRoot.m_AllianceName.text.Length > 0);
				check(dlg);
			});
		}

		[Fact]
		public void NewsFeedListsTheAnnouncementThenTheNewsNewestFirst()
		{
			AtHome(server, dlg =>
			{
				AllianceHomeTests.TapHome(dlg, "mOverviewRoot/newsfeedBtn");
				Transform rows = dlg.mOverviewRoot.m_Newsfeed.wc.transform;
				// Row 3 is the last of the four expected rows, so once its text is filled all four
				// can be read.
				BootTests.Until(() => rows.GetChild(3).GetComponent<AllianceFeedComponent>().content.text.Length > 0);
				Assert.False(dlg.mOverviewRoot.m_RightPanel.activeSelf);
				string[] shown = new string[4];
				for (int i = 0; i < 4; i++)
					shown[i] = rows.GetChild(i).GetComponent<AllianceFeedComponent>().content.text;
				Assert.Equal(new[] { "Announcement: Rally at dawn; help each other build.", "Dagny joined the alliance.", "Hrolf left the alliance.", "Dorian pillaged Dagny's Farm." }, shown);
				// The pillage row lands the map on the pillaged city.
				Assert.True(UICamera.Tap(rows.GetChild(3).gameObject));
				// The tap switches to PVP mode, and the cloud over the switch must also be hidden
				// before the HUD's coordinates are read.
				BootTests.Until(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode && !UI.UIManager.inst.cloud.gameObject.activeSelf);
				PlayerLoop.Run(0.5f);
				// The expected X and Y come from city uid 10013's stored location, the city named
				// in the pillage row.
				Coordinate farm = DB.DBManager.inst.DB_City.GetByUid(10013).cityLocation;
				Assert.Equal(new[] { farm.X.ToString(), farm.Y.ToString() }, new[] { UI.UIManager.inst.publicHUD.CurrentX.text, UI.UIManager.inst.publicHUD.CurrentY.text });
			});
		}

		[Fact]
		public void ResearchTimersHelpButtonAsksTheAllianceForHelp()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(8, "id_research");
				PlayerLoop.Frame();
				ResearchBaseDlg dlg = UnityEngine.Object.FindObjectOfType<ResearchBaseDlg>();
				Assert.True(dlg.timerHUDUIItem.mHelpBar.activeSelf);
				Hashtable sent = CityJobTests.Sent("Alliance:askForHelp", () => Assert.True(UICamera.Tap(dlg.timerHUDUIItem.mHelpBar.transform.Find("helpBt").gameObject)));
				// Convert.ToInt64 accepts whatever numeric type the request hash holds for job_id.
				Assert.Equal(71801, Convert.ToInt64(sent["job_id"]));
				// Asked once (the answer's help row for the job), the timer offers the speed-up instead, and keeps it.
				BootTests.Until(() => !dlg.timerHUDUIItem.mHelpBar.activeSelf);
				// Running 1.5 seconds more shows that the help bar does not come back on a later
				// refresh.
				PlayerLoop.Run(1.5f);
				Assert.False(dlg.timerHUDUIItem.mHelpBar.activeSelf);
				Assert.True(dlg.timerHUDUIItem.speedUpBt.gameObject.activeInHierarchy);
			});
		}

		[Fact]
		public void WarLogListsTheFinishedWarsWithTheirWinners()
		{
			AtHome(server, dlg =>
			{
				AllianceHomeTests.TapHome(dlg, "mOverviewRoot/warBtn");
				AllianceWar_MainDlg war = AllianceTests.Opened<AllianceWar_MainDlg>();
				Assert.True(UICamera.Tap(war.transform.Find("BT_WarLog").gameObject));
				AllianceWarLogPopup log = AllianceTests.Opened<AllianceWarLogPopup>();
				// Two finished wars are expected, and waiting on the slot count keeps the labels
				// from being read before the list is built.
				BootTests.Until(() => log.GetComponentsInChildren<AllianceWarLogSlot>().Length == 2);
				// Only the first four labels of each slot are compared; the [..4] range ignores
				// any that follow.
				UILabel[] first = log.GetComponentsInChildren<AllianceWarLogSlot>()[0].GetComponentsInChildren<UILabel>();
				UILabel[] second = log.GetComponentsInChildren<AllianceWarLogSlot>()[1].GetComponentsInChildren<UILabel>();
				// Result and name of the ally, then of the enemy: the player beat Dorian, Bertram beat Brenna.
				Assert.Equal(new[] { "VICTORY", "[IWF]Aldric", "DEFEAT", "Dorian" }, Array.ConvertAll(first, l => l.text)[..4]);
				Assert.Equal(new[] { "DEFEAT", "[IWF]Brenna", "VICTORY", "[STB]Bertram" }, Array.ConvertAll(second, l => l.text)[..4]);
			});
		}
	}

	/// <summary>
	/// The same server fixture, started with the "member" seed, in which the player is a plain
	/// member.
	/// </summary>
	public class MemberSeedFixture : GameServerFixture
	{
		public MemberSeedFixture() : base("member")
		{
		}
	}

	// The member seed (Brenna leads Iron Wolves, the player is a plain member with 1,000 gold): leaving
	// and usurping the leadership from the home's manage page.
	[Collection("PlayerLoop")]
	public class AllianceMemberJobTests : IClassFixture<MemberSeedFixture>
	{
		readonly MemberSeedFixture server;

		public AllianceMemberJobTests(MemberSeedFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void MemberLeavesThroughTheLeaveDialogAndTheHomeCloses()
		{
			AllianceActivityJobTests.AtHome(server, dlg =>
			{
				AllianceHomeTests.TapHome(dlg, "mManageRoot/leaveBtn");
				// A plain member sees no officer's or leader's buttons.
				Assert.False(dlg.mManageRoot.m_OfficerButtons.activeSelf);
				LeaveAllianceDlg leave = AllianceTests.Opened<LeaveAllianceDlg>();
				Assert.Equal("[IWF] Iron Wolves", leave.m_AllianceName.text);
				Assert.Equal("LEAVE", AllianceTests.Label(leave, "leaveBtn"));
				Assert.Equal("CANCEL", AllianceTests.Label(leave, "cancelBtn"));
				Hashtable sent = CityJobTests.Sent("Alliance:leaveAlliance", () => Assert.True(UICamera.Tap(leave.transform.Find("leaveBtn").gameObject)));
				// The id is compared as text, so the test holds whether the hash keeps it as a
				// number or as a string.
				Assert.Equal("30001", sent["alliance_id"].ToString());
				// One frame lets the answer clear the alliance id and close the home dialog.
				PlayerLoop.Frame();
				Assert.Equal(0, PlayerData.inst.allianceId);
				Assert.False(dlg.gameObject.activeInHierarchy);
			});
		}

		[Fact]
		public void UsurpingAsksForTheGoldThenAppliesForTheLeadership()
		{
			AllianceActivityJobTests.AtHome(server, dlg =>
			{
				Assert.Equal("Brenna", dlg.mOverviewRoot.m_HighlordName.text);
				AllianceHomeTests.TapHome(dlg, "mManageRoot/usurpBtn");
				AllianceUsurpPopup usurp = AllianceTests.Opened<AllianceUsurpPopup>();
				Assert.Equal("1,000", usurp.goldLabel.text);
				Hashtable sent = CityJobTests.Sent("Alliance:applyForHighlord", () => Assert.True(UICamera.Tap(usurp.yes.gameObject)));
				// Only that the request went out is checked here, not its fields.
				Assert.NotNull(sent);
			});
		}
	}
}
