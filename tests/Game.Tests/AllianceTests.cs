/*
 * Exercises the alliance screens end to end against a test game server, starting in the city of a
 * player with no alliance. Each test enters the city through BootTests.InTheCity, opens the join
 * dialog with InTheJoinDialog, then walks the dialogs by tapping their objects. Between taps it
 * either steps one frame with PlayerLoop.Frame or waits with BootTests.Until while server replies
 * land. Taps that send a request are wrapped in CityJobTests.Sent, which returns that request's
 * parameters for checking. Opened, TapClose and Label are internal static so other test classes
 * can reuse them.
 */
using System;
using System.Collections;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Alliances, for the seed player who is in none: from the city's alliance button, the list of
	// alliances, an alliance's card and members, applying, the invitations, founding one.
	[Collection("PlayerLoop")]
	public class AllianceTests : IClassFixture<GameServerFixture>
	{
		/// <summary>
		/// One fixture instance is shared by every test in the class: xUnit builds it once and
		/// passes it to each new test instance.
		/// </summary>
		readonly GameServerFixture server;

		public AllianceTests(GameServerFixture server)
		{
			this.server = server;
		}

		// From the join dialog that the city HUD's alliance button opens.
		void InTheJoinDialog(Action<AllianceJoinDlg> check)
		{
			BootTests.InTheCity(server, () =>
			{
				// Asserting the tap's result makes the test fail here, at the button, when the tap
				// does not take.
				Assert.True(UICamera.Tap(UI.UIManager.inst.publicHUD.mAllianceBtn));
				// One frame lets the join dialog come into being before FindObjectOfType looks for
				// it; without it the check could receive null.
				PlayerLoop.Frame();
				check(UnityEngine.Object.FindObjectOfType<AllianceJoinDlg>());
			});
		}

		// The list's rows, once the join dialog has taken the server's reply.
		static AllianceSearchItemRenderer[] Rows(AllianceJoinDlg join, int count)
		{
			// Waits for exactly count rows, so a half-filled grid or a previous list of another
			// size cannot satisfy it, then queries the grid again to return them.
			BootTests.Until(() => join.m_Grid.GetComponentsInChildren<AllianceSearchItemRenderer>().Length == count);
			return join.m_Grid.GetComponentsInChildren<AllianceSearchItemRenderer>();
		}

		internal static T Opened<T>() where T : UnityEngine.Object
		{
			// Waits instead of stepping one frame, because some of these dialogs open only after a
			// server reply.
			BootTests.Until(() => UnityEngine.Object.FindObjectOfType<T>() != null);
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		// A tap on the popup's close button closes it.
		internal static void TapClose<T>(T popup) where T : Component
		{
			// The button is found by the child name closeBtn, so a popup without that child fails
			// here.
			Assert.True(UICamera.Tap(popup.transform.Find("closeBtn").gameObject));
			PlayerLoop.Frame();
			// A single frame must be enough for the popup to be gone.
			Assert.Null(UnityEngine.Object.FindObjectOfType<T>());
		}

		// The text on the button at that path.
		internal static string Label(Component on, string button)
		{
			// Reads the UILabel of the child named label under the button; for example,
			// Label(invitation, "acceptBtn") reads acceptBtn/label.
			return on.transform.Find(button + "/label").GetComponent<UILabel>().text;
		}

		[Fact]
		public void FindListsTheRecommendedAlliancesTheirCardAndMembersByRank()
		{
			InTheJoinDialog(join =>
			{
				// The recommended list holds two alliances, and the rows keep the order of the
				// server's reply.
				AllianceSearchItemRenderer[] rows = Rows(join, 2);
				Assert.Equal("[STB]Stone Bears", rows[0].m_AllianceName.text);
				Assert.Equal("2/50", rows[1].m_AllianceMembers.text);
				Assert.False(join.m_NoAllianceFound.activeSelf);

				// Tapping a row opens that alliance's card.
				Assert.True(UICamera.Tap(rows[0].gameObject));
				AllianceJoinAndApplyDialog card = Opened<AllianceJoinAndApplyDialog>();
				Assert.Equal("Bertram", card.m_LeaderName.text);
				// A public alliance: join at once, no application.
				Assert.True(card.m_JoinButton.gameObject.activeSelf);
				Assert.False(card.m_ApplyButton.gameObject.activeSelf);

				// The card's membersBtn child opens the member list by rank.
				Assert.True(UICamera.Tap(card.transform.Find("membersBtn").gameObject));
				AllianceOtherMemberDialog members = Opened<AllianceOtherMemberDialog>();
				// Waits until all five rank headers are built, one per rank, before indexing them.
				BootTests.Until(() => members.m_Table.GetComponentsInChildren<AllianceRankHeader>().Length == 5);
				AllianceRankHeader[] headers = members.m_Table.GetComponentsInChildren<AllianceRankHeader>();
				// The leader's rank first and expanded with a row per member; the officers' collapsed, one offline.
				Assert.Equal("Bertram", headers[0].m_Expanded.m_Table.GetComponentInChildren<AllianceHighLordPanel>().m_LordName.text);
				Assert.True(headers[1].m_Collapsed.gameObject.activeSelf);
				// Read as online over total, 0/1 is the single officer, who is offline.
				Assert.Equal("0/1", headers[1].m_Collapsed.m_Count.text);
				// The switch from collapsed to expanded is checked with no frame stepped, so it
				// takes place inside the tap.
				Assert.True(UICamera.Tap(headers[1].m_Collapsed.gameObject));
				Assert.True(headers[1].m_Expanded.gameObject.activeSelf);
				Assert.Equal("Edith", headers[1].m_Expanded.m_Table.GetComponentInChildren<AllianceHighLordPanel>().m_LordName.text);
			});
		}

		[Fact]
		public void ApplyingToAPrivateAllianceSendsTheApplicationAndItsMessage()
		{
			InTheJoinDialog(join =>
			{
				// Waits for the first list of two before searching, so that the one-row wait below
				// cannot be met by a list still loading.
				Rows(join, 2);
				join.m_SearchInput.value = "Hawks";
				// Calls the search handler directly instead of tapping its button, once the input
				// holds the text.
				join.OnSearchBtnPressed();
				AllianceSearchItemRenderer row = Rows(join, 1)[0];
				Assert.Equal("[SHK]Silver Hawks", row.m_AllianceName.text);
				Assert.True(UICamera.Tap(row.gameObject));
				AllianceJoinAndApplyDialog card = Opened<AllianceJoinAndApplyDialog>();
				// A private alliance shows no join button; applying is the only path.
				Assert.False(card.m_JoinButton.gameObject.activeSelf);

				// Sent returns the parameters of the applyAlliance request made during the tap.
				Hashtable sent = CityJobTests.Sent("Alliance:applyAlliance", () => Assert.True(UICamera.Tap(card.m_ApplyButton.gameObject)));
				Assert.Equal("30003", sent["alliance_id"].ToString());
				AllianceApplication application = Opened<AllianceApplication>();
				application.m_MessageInput.value = "Power 1250, active daily";
				// One frame lets the typed message reach the dialog before Send is tapped.
				PlayerLoop.Frame();
				sent = CityJobTests.Sent("Alliance:applyComment", () => Assert.True(UICamera.Tap(application.m_SendButton.gameObject)));
				Assert.Equal("Power 1250, active daily", sent["content"].ToString());
			});
		}

		[Fact]
		public void SentApplicationIsListedWithItsCountAndRevoked()
		{
			InTheJoinDialog(join =>
			{
				// The reply to an application holds the player's asking row (the seed's applications.json).
				bool applied = false;
				// Sends the application straight through the message port rather than the UI. The
				// flag set in the callback lets Until wait for the reply before the invites dialog
				// is opened.
				MessageHub.inst.GetPortByAction("Alliance:applyAlliance").SendRequest(Utils.Hash("alliance_id", 30003), (ret, data) => applied = true, true);
				BootTests.Until(() => applied);
				Assert.True(UICamera.Tap(join.transform.Find("invitesBtn").gameObject));
				AllianceMoreInvitesApplicantsDlg dlg = Opened<AllianceMoreInvitesApplicantsDlg>();
				// The two pages' badges are two objects: the sent one counts the application.
				Assert.NotSame(dlg.mAllianceInvitesPage.mBadge, dlg.mApplicationsSentPage.mBadge);
				// The sent page's badge shows the count as text through its LabelBinder.
				Assert.Equal("1", dlg.mApplicationsSentPage.mBadge.GetComponent<LabelBinder>().labels[0].text);
				AllianceInvitesPanel application = dlg.mApplicationsSentPage.mSearchResultList[0].GetComponent<AllianceInvitesPanel>();
				Assert.Equal("Silver Hawks", application.mAllianceName.text);
				// The revoke request names the alliance that was applied to.
				Hashtable sent = CityJobTests.Sent("Alliance:revokeApplyByUser", () => Assert.True(UICamera.Tap(application.transform.Find("revokeBtn").gameObject)));
				Assert.Equal("30003", sent["alliance_id"].ToString());
				// The answer deletes the application: its row and the tab's count go.
				BootTests.Until(() => dlg.mApplicationsSentPage.mSearchResultList.Count == 0);
				Assert.False(dlg.mApplicationsSentPage.mBadge.activeSelf);
			});
		}

		[Fact]
		public void InvitationsDialogListsTheInvitationAndDenyingItRemovesIt()
		{
			InTheJoinDialog(join =>
			{
				// The join dialog's badge counts the one invitation before its dialog is opened.
				Assert.Equal("1", join.m_BadgeCount.text);
				Assert.True(UICamera.Tap(join.transform.Find("invitesBtn").gameObject));
				// Here one frame is enough, since the dialog opens without waiting for the server.
				PlayerLoop.Frame();
				AllianceMoreInvitesApplicantsDlg dlg = UnityEngine.Object.FindObjectOfType<AllianceMoreInvitesApplicantsDlg>();
				// The invitations page is the one shown when the dialog opens.
				Assert.True(dlg.mInvitesRoot.activeSelf);
				Assert.False(dlg.mAllianceInvitesPage.mNoDataMessage.activeSelf);
				Assert.Equal("1", dlg.mAllianceInvitesPage.mBadge.GetComponent<LabelBinder>().labels[0].text);
				AllianceInvitesPanel invitation = dlg.mAllianceInvitesPage.mSearchResultList[0].GetComponent<AllianceInvitesPanel>();
				Assert.Equal("Silver Hawks", invitation.mAllianceName.text);
				Assert.Equal("ACCEPT", Label(invitation, "acceptBtn"));
				Assert.Equal("DENY", Label(invitation, "denyBtn"));

				Hashtable sent = CityJobTests.Sent("Alliance:denyOrAcceptInviteByUser", () => Assert.True(UICamera.Tap(invitation.transform.Find("denyBtn").gameObject)));
				Assert.Equal("30003", sent["alliance_id"].ToString());
				Assert.Equal("deny", sent["operate"].ToString());
				// The answer deletes the invitation: its row goes, the empty note shows.
				BootTests.Until(() => dlg.mAllianceInvitesPage.mSearchResultList.Count == 0);
				Assert.True(dlg.mAllianceInvitesPage.mNoDataMessage.activeSelf);
			});
		}

		[Fact]
		public void AcceptingTheInvitationJoinsTheInvitingAlliance()
		{
			InTheJoinDialog(join =>
			{
				Assert.True(UICamera.Tap(join.transform.Find("invitesBtn").gameObject));
				AllianceMoreInvitesApplicantsDlg dlg = Opened<AllianceMoreInvitesApplicantsDlg>();
				AllianceInvitesPanel invitation = dlg.mAllianceInvitesPage.mSearchResultList[0].GetComponent<AllianceInvitesPanel>();
				// Accepting sends the same action as denying, with operate set to accept.
				Hashtable sent = CityJobTests.Sent("Alliance:denyOrAcceptInviteByUser", () => Assert.True(UICamera.Tap(invitation.transform.Find("acceptBtn").gameObject)));
				Assert.Equal("accept", sent["operate"].ToString());
				// The answer makes the player a member of the inviting alliance.
				BootTests.Until(() => PlayerData.inst.allianceId != 0);
				Assert.Equal(30003, PlayerData.inst.allianceId);
				Assert.Equal("Silver Hawks", PlayerData.inst.allianceData.allianceName);
			});
		}

		[Fact]
		public void CreatingSendsTheNameAndTheNewAllianceBecomesThePlayers()
		{
			InTheJoinDialog(join =>
			{
				Assert.True(UICamera.Tap(join.m_CreateGoldButton.gameObject));
				AllianceCreatePopup popup = Opened<AllianceCreatePopup>();
				popup.m_NameInput.value = "Ember Guard";
				// The create button stays disabled until the server's name check succeeds, as the
				// next test shows.
				BootTests.Until(() => popup.m_CreateGoldButton.isEnabled);
				Hashtable sent = CityJobTests.Sent("Alliance:createAlliance", () => Assert.True(UICamera.Tap(popup.m_CreateGoldButton.gameObject)));
				Assert.Equal("Ember Guard", sent["name"].ToString());
				// The reply's user row comes before its alliance row; the HUD's badge waits for the alliance.
				BootTests.Until(() => PlayerData.inst.allianceData != null);
				// The new alliance's id is the one in the server's reply.
				Assert.Equal(30009, PlayerData.inst.allianceId);
				Assert.Equal("Ember Guard", PlayerData.inst.allianceData.allianceName);
			});
		}

		[Fact]
		public void AllianceNameIsRefusedUnderThreeBytesElseCheckedByTheServer()
		{
			InTheJoinDialog(join =>
			{
				Assert.True(UICamera.Tap(join.m_CreateGoldButton.gameObject));
				PlayerLoop.Frame();
				AllianceCreatePopup popup = UnityEngine.Object.FindObjectOfType<AllianceCreatePopup>();

				// Two bytes is under the minimum, so the name is refused at once: a red cross and
				// no busy icon, because no server check starts.
				popup.m_NameInput.value = "ab";
				Assert.Equal("red_cross", popup.m_NameStatus.spriteName);
				Assert.False(popup.m_NameBusyIcon.gameObject.activeSelf);

				popup.m_NameInput.value = "Knights";
				// The count shows the name's length over its limit: seven letters give 7/20.
				Assert.Equal("7/20", popup.m_NameCount.text);
				// While the server checks the name, the busy icon shows and creating is disabled.
				Assert.True(popup.m_NameBusyIcon.gameObject.activeSelf);
				Assert.False(popup.m_CreateGoldButton.isEnabled);
				BootTests.Until(() => popup.m_NameStatus.spriteName == "green_tick");
				// One more frame, because the busy icon hides a frame after the green tick
				// appears.
				PlayerLoop.Frame();
				Assert.False(popup.m_NameBusyIcon.gameObject.activeSelf);
				Assert.True(popup.m_CreateGoldButton.isEnabled);
			});
		}
	}
}
