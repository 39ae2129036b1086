using System;
using System.Collections;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The player's own alliance (the alliance seed: Aldric leads Iron Wolves): its home, members,
	// announcement, recruiting, block list, board, member menu, mail to all and disbanding.
	[Collection("PlayerLoop")]
	public class AllianceHomeTests : IClassFixture<AllianceHomeTests.Seed>
	{
		public class Seed : GameServerFixture
		{
			public Seed() : base("alliance")
			{
			}
		}

		readonly Seed server;

		public AllianceHomeTests(Seed server)
		{
			this.server = server;
		}

		static T Opened<T>() where T : UnityEngine.Object
		{
			BootTests.Until(() => UnityEngine.Object.FindObjectOfType<T>() != null);
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		// From the alliance dialog that the city HUD's alliance button opens, once its overview is filled.
		void AtHome(Action<AllianceDlg> check)
		{
			BootTests.InTheCity(server, () =>
			{
				Assert.True(UICamera.Tap(UI.UIManager.inst.publicHUD.mAllianceBtn));
				AllianceDlg dlg = Opened<AllianceDlg>();
				BootTests.Until(() => dlg.mOverviewRoot.m_AllianceName.text.Length > 0);
				check(dlg);
			});
		}

		[Fact]
		public void HomeShowsTheAllianceItsLevelProgressAndItsMembersByRank()
		{
			AtHome(dlg =>
			{
				Assert.Equal("[IWF] Iron Wolves", dlg.mOverviewRoot.m_AllianceName.text);
				// Level 3 starts at 1,000 experience and level 4 at 2,000: 1,020 is 20 of 1,000.
				Assert.Equal("20 / 1,000", dlg.mOverviewRoot.m_AllianceExpLabel.text);
				Assert.Equal("Aldric", dlg.mOverviewRoot.m_HighlordName.text);

				Assert.True(UICamera.Tap(dlg.mTabs[1].gameObject));
				Assert.False(dlg.mOverviewRoot.gameObject.activeSelf);
				BootTests.Until(() => dlg.mMemberRoot.m_Table.GetComponentsInChildren<AllianceRankHeader>().Length == 5);
				AllianceRankHeader[] headers = dlg.mMemberRoot.m_Table.GetComponentsInChildren<AllianceRankHeader>();
				Assert.Equal("Aldric", headers[0].m_Expanded.m_Table.GetComponentInChildren<AllianceHighLordPanel>().m_LordName.text);
				// The blocked vassal is not counted.
				Assert.Equal("1/1", headers[4].m_Collapsed.m_Count.text);
			});
		}

		[Fact]
		public void AnnouncementSendsTheTypedText()
		{
			AtHome(dlg =>
			{
				Assert.True(UICamera.Tap(dlg.mOverviewRoot.m_ChangeAnnouncementBtn.gameObject));
				AllianceChangePublicMessagePopup popup = Opened<AllianceChangePublicMessagePopup>();
				popup.inputLabel.value = "Rally at noon";
				Hashtable sent = CityJobTests.Sent("Alliance:updateAnnouncement", () => Assert.True(UICamera.Tap(popup.confirmBtn.gameObject)));
				Assert.Equal("Rally at noon", sent["content"].ToString());
			});
		}

		[Fact]
		public void RecruitingInvitesTheFoundLordAndListsInvitationsApartFromApplicants()
		{
			AtHome(dlg =>
			{
				dlg.OnInviteBtnPressed();
				AllianceInvitesApplicantsDlg recruit = Opened<AllianceInvitesApplicantsDlg>();
				recruit.mInvitesSearchPage.mSearchInput.value = "Osric";
				Assert.True(recruit.mInvitesSearchPage.mSearchButton.isEnabled);
				recruit.OnSearch();
				BootTests.Until(() => recruit.mInvitesSearchPage.mSearchResultList.Count == 1);
				AllianceInviteSearchPanel found = recruit.mInvitesSearchPage.mSearchResultList[0].GetComponent<AllianceInviteSearchPanel>();
				Hashtable sent = CityJobTests.Sent("Alliance:allianceSendInvite", () => found.OnInviteBtnPressed());
				Assert.Equal("10016", sent["invite_uid"].ToString());

				// The sent page lists the invited lord, the applicants' page the applicant.
				Assert.True(UICamera.Tap(recruit.mPageTabsMonitor.buttons[1].gameObject));
				Assert.Equal("Garrick", recruit.mSentInvitesPage.mSearchResultList[0].GetComponent<AllianceInvitesRevokePanel>().mName.text);
				Assert.Single(recruit.mSentInvitesPage.mSearchResultList);
				Assert.True(UICamera.Tap(recruit.mPageTabsMonitor.buttons[2].gameObject));
				AllianceApplicantsPanel applicant = recruit.mApplicantsPage.mSearchResultList[0].GetComponent<AllianceApplicantsPanel>();
				Assert.Equal("Fenna", applicant.mName.text);
				sent = CityJobTests.Sent("Alliance:AcceptOrDenyApplyByAlliance", () => applicant.OnAcceptBtnPressed());
				Assert.Equal("accept", sent["operate"].ToString());
			});
		}

		[Fact]
		public void BlockListBlocksTheFoundLordAndUnblocksTheBlockedMember()
		{
			AtHome(dlg =>
			{
				dlg.OnBlockListBtnPressed();
				AllianceBlockListDlg block = Opened<AllianceBlockListDlg>();
				block.mMembersSearchPage.mSearchInput.value = "Osric";
				block.OnSearch();
				BootTests.Until(() => block.mMembersSearchPage.mSearchResultList.Count == 1);
				AllianceBlockUnblockItem found = block.mMembersSearchPage.mSearchResultList[0].GetComponent<AllianceBlockUnblockItem>();
				Hashtable sent = CityJobTests.Sent("Alliance:banByAdmin", () => found.OnBlockBtnPressed());
				Assert.Equal("ban", sent["operate"].ToString());

				Assert.True(UICamera.Tap(block.mTabs.buttons[1].gameObject));
				AllianceBlockUnblockItem blocked = block.mMemberBlockListPage.mSearchResultList[0].GetComponent<AllianceBlockUnblockItem>();
				Assert.Equal("Hrolf", blocked.mName.text);
				sent = CityJobTests.Sent("Alliance:banByAdmin", () => blocked.OnUnblockBtnPressed());
				Assert.Equal("10017", sent["banned_uid"].ToString());
				Assert.Equal("unban", sent["operate"].ToString());
			});
		}

		[Fact]
		public void DisbandingAsksFirstThenSendsIt()
		{
			AtHome(dlg =>
			{
				dlg.OnDisbandBtnPressed();
				MessageBoxWith2Buttons box = Opened<MessageBoxWith2Buttons>();
				Hashtable sent = CityJobTests.Sent("Alliance:disbandAlliance", () => box.OnYesPressed());
				Assert.Equal("30001", sent["alliance_id"].ToString());
				PlayerLoop.Frame();
				Assert.False(dlg.gameObject.activeInHierarchy);
			});
		}

		[Fact]
		public void BoardListsCommentsNewestFirstAndSendsTheTypedOne()
		{
			AtHome(dlg =>
			{
				dlg.OnBoardPressed();
				AllianceBoardDialog board = Opened<AllianceBoardDialog>();
				BootTests.Until(() => board.m_Table.GetComponentsInChildren<AllianceBoardItemRenderer>().Length == 2);
				board.m_Input.value = "Wood for ore?";
				Hashtable sent = CityJobTests.Sent("Alliance:addComment", () => board.OnSendMessage());
				Assert.Equal("Wood for ore?", sent["content"].ToString());
				// The table's order, from the top down.
				Assert.Equal(new[] { "Aldric", "Corwin", "Brenna" }, board.m_Table.GetChildList().FindAll(t => t.gameObject.activeSelf).ConvertAll(t => t.GetComponent<AllianceBoardItemRenderer>().m_UserName.text));
			});
		}

		[Fact]
		public void MemberMenuFromTheBoardKicksTheMember()
		{
			AtHome(dlg =>
			{
				dlg.OnBoardPressed();
				AllianceBoardDialog board = Opened<AllianceBoardDialog>();
				BootTests.Until(() => board.m_Table.GetComponentsInChildren<AllianceBoardItemRenderer>().Length == 2);
				AllianceBoardItemRenderer brenna = Array.Find(board.m_Table.GetComponentsInChildren<AllianceBoardItemRenderer>(), r => r.m_UserName.text == "Brenna");
				Assert.True(UICamera.Tap(brenna.gameObject));
				AllianceBoardMenuPopup menu = Opened<AllianceBoardMenuPopup>();
				// The leader may kick an officer, and need not invite one who is in the alliance.
				Assert.True(menu.m_Kick.gameObject.activeSelf);
				Assert.False(menu.m_Invite.gameObject.activeSelf);
				Hashtable sent = CityJobTests.Sent("Alliance:kickUserFromAlliance", () => Assert.True(UICamera.Tap(menu.m_Kick.gameObject)));
				Assert.Equal("10011", sent["kicked_uid"].ToString());
			});
		}

		[Fact]
		public void MailToAllGoesToTheMembersButTheBlockedAndTheSender()
		{
			AtHome(dlg =>
			{
				dlg.OnMailPressed();
				MailComposeDlg compose = Opened<MailComposeDlg>();
				BootTests.Until(() => compose.recipientParent.transform.childCount == 3);
				compose.mailContentInputLabel.value = "Rally at dawn";
				Hashtable sent = CityJobTests.Sent("Mail:sendAllianceMail", () => Assert.True(UICamera.Tap(compose.sendBtn.gameObject)));
				Assert.Equal("Rally at dawn", sent["text"].ToString());
			});
		}
	}
}
