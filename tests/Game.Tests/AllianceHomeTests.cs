/*
 * Walks through the screens of the player's own alliance in the running game, from the seed in
 * which the player, Aldric, leads Iron Wolves. Each test enters the city and opens a dialog by
 * tapping the HUD or the alliance dialog. It checks the labels, rows and buttons the seed makes
 * that dialog show, then reads the arguments of the request a tap sends from the Hashtable
 * CityJobTests.Sent returns. AtHome, AtTheWarRoom and AtTheMarket bring the UI to a starting
 * dialog and wait for its late data before handing over. TapHome and TechSlots are the steps the
 * tests share below them. The expected uids, ids, counts and texts all come from the seed, so a
 * change to it must be matched here.
 */
using System;
using System.Collections;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The player's own alliance (the alliance seed: Aldric leads Iron Wolves): its home, members,
	// announcement, recruiting, block list, board, member menu, mail to all and disbanding.
	[Collection("PlayerLoop")]
	public class AllianceHomeTests : IClassFixture<AllianceSeedFixture>
	{
		/// <summary>
		/// xUnit builds one seed fixture for the class and shares it among its tests. The
		/// PlayerLoop collection keeps them from running alongside others in that collection,
		/// because all of them drive the same game.
		/// </summary>
		readonly AllianceSeedFixture server;

		public AllianceHomeTests(AllianceSeedFixture server)
		{
			this.server = server;
		}

		// From the alliance dialog that the city HUD's alliance button opens, once its overview is filled.
		void AtHome(Action<AllianceDlg> check)
		{
			BootTests.InTheCity(server, () =>
			{
				Assert.True(UICamera.Tap(UI.UIManager.inst.publicHUD.mAllianceBtn));
				AllianceDlg dlg = AllianceTests.Opened<AllianceDlg>();
				// The alliance name is filled only once the alliance's data has reached the
				// overview. Checking earlier would read empty labels.
				BootTests.Until(() => dlg.mOverviewRoot.m_AllianceName.text.Length > 0);
				check(dlg);
			});
		}

		// A tap on the home's button at that path; the manage page's buttons show once its tab is on.
		internal static void TapHome(AllianceDlg dlg, string path)
		{
			// mTabs[2] is the manage tab. Other paths are tapped directly. A path that no longer
			// matches a child makes Find return null and fails the test there.
			if (path.StartsWith("mManageRoot/"))
				Assert.True(UICamera.Tap(dlg.mTabs[2].gameObject));
			Assert.True(UICamera.Tap(dlg.transform.Find(path).gameObject));
		}

		[Fact]
		public void HomeShowsTheAllianceItsLevelProgressAndItsMembersByRank()
		{
			AtHome(dlg =>
			{
				// The alliance's tag is shown in brackets ahead of its name.
				Assert.Equal("[IWF] Iron Wolves", dlg.mOverviewRoot.m_AllianceName.text);
				// Level 3 starts at 1,000 experience and level 4 at 2,000: 1,020 is 20 of 1,000.
				Assert.Equal("20 / 1,000", dlg.mOverviewRoot.m_AllianceExpLabel.text);
				Assert.Equal("Aldric", dlg.mOverviewRoot.m_HighlordName.text);

				// mTabs[1] is the members page. Turning it on hides the overview.
				Assert.True(UICamera.Tap(dlg.mTabs[1].gameObject));
				Assert.False(dlg.mOverviewRoot.gameObject.activeSelf);
				// Five rank headers are listed, top rank first. The first holds the high lord
				// panel, and the fifth is the lowest rank, shown collapsed with its count.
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
				// Its close button closes it unsent; the button opens it again.
				Assert.True(UICamera.Tap(dlg.mOverviewRoot.m_ChangeAnnouncementBtn.gameObject));
				AllianceTests.TapClose(AllianceTests.Opened<AllianceChangePublicMessagePopup>());
				Assert.True(UICamera.Tap(dlg.mOverviewRoot.m_ChangeAnnouncementBtn.gameObject));
				AllianceChangePublicMessagePopup popup = AllianceTests.Opened<AllianceChangePublicMessagePopup>();
				// The input's value is set directly rather than typed; confirming then sends
				// exactly this text.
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
				TapHome(dlg, "mManageRoot/m_OfficerButtons/inviteBtn");
				AllianceInvitesApplicantsDlg recruit = AllianceTests.Opened<AllianceInvitesApplicantsDlg>();
				// With a name in the input, the search button must be enabled, so the tap below
				// reaches a live button.
				recruit.mInvitesSearchPage.mSearchInput.value = "Osric";
				Assert.True(recruit.mInvitesSearchPage.mSearchButton.isEnabled);
				Assert.True(UICamera.Tap(recruit.mInvitesSearchPage.mSearchButton.gameObject));
				// The search answer comes in later. Exactly one result is expected for this name.
				BootTests.Until(() => recruit.mInvitesSearchPage.mSearchResultList.Count == 1);
				AllianceInviteSearchPanel found = recruit.mInvitesSearchPage.mSearchResultList[0].GetComponent<AllianceInviteSearchPanel>();
				Hashtable sent = CityJobTests.Sent("Alliance:allianceSendInvite", () => Assert.True(UICamera.Tap(found.transform.Find("inviteBtn").gameObject)));
				// 10016 is Osric's uid in the seed.
				Assert.Equal("10016", sent["invite_uid"].ToString());

				// The sent page lists the invited lord, the applicants' page the applicant; each page shows its own rows.
				Assert.True(UICamera.Tap(recruit.mPageTabsMonitor.buttons[1].gameObject));
				Assert.False(found.gameObject.activeInHierarchy);
				// The sent list holds one row, the seed's invitation to Garrick. Osric's
				// invitation, sent just before, is not among its rows.
				Assert.Equal("Garrick", recruit.mSentInvitesPage.mSearchResultList[0].GetComponent<AllianceInvitesRevokePanel>().mName.text);
				Assert.Single(recruit.mSentInvitesPage.mSearchResultList);
				// buttons[2] is the applicants' page. Its first row is the seed's applicant, and
				// accepting sends operate accept.
				Assert.True(UICamera.Tap(recruit.mPageTabsMonitor.buttons[2].gameObject));
				AllianceApplicantsPanel applicant = recruit.mApplicantsPage.mSearchResultList[0].GetComponent<AllianceApplicantsPanel>();
				Assert.Equal("Fenna", applicant.mName.text);
				Assert.Equal("ACCEPT", AllianceTests.Label(applicant, "acceptBtn"));
				sent = CityJobTests.Sent("Alliance:AcceptOrDenyApplyByAlliance", () => Assert.True(UICamera.Tap(applicant.transform.Find("acceptBtn").gameObject)));
				Assert.Equal("accept", sent["operate"].ToString());
			});
		}

		[Fact]
		public void BlockListBlocksTheFoundLordAndUnblocksTheBlockedMember()
		{
			AtHome(dlg =>
			{
				TapHome(dlg, "mManageRoot/m_OfficerButtons/blockListBtn");
				AllianceBlockListDlg block = AllianceTests.Opened<AllianceBlockListDlg>();
				block.mMembersSearchPage.mSearchInput.value = "Osric";
				Assert.True(UICamera.Tap(block.mMembersSearchPage.mSearchButton.gameObject));
				// The search answer comes in later, with one lord found for the name.
				BootTests.Until(() => block.mMembersSearchPage.mSearchResultList.Count == 1);
				AllianceBlockUnblockItem found = block.mMembersSearchPage.mSearchResultList[0].GetComponent<AllianceBlockUnblockItem>();
				// A result hides the no-result item with its label.
				Assert.False(block.mMembersSearchPage.mNoDataLabel.gameObject.activeInHierarchy);
				// Blocking and unblocking go through the same banByAdmin action, told apart only
				// by operate.
				Hashtable sent = CityJobTests.Sent("Alliance:banByAdmin", () => Assert.True(UICamera.Tap(found.transform.Find("blockBtn").gameObject)));
				Assert.Equal("ban", sent["operate"].ToString());

				// mTabs.buttons[1] is the block-list page. It shows the seed's blocked member
				// while the search row hides.
				Assert.True(UICamera.Tap(block.mTabs.buttons[1].gameObject));
				Assert.False(found.gameObject.activeInHierarchy);
				AllianceBlockUnblockItem blocked = block.mMemberBlockListPage.mSearchResultList[0].GetComponent<AllianceBlockUnblockItem>();
				Assert.Equal("Hrolf", blocked.mName.text);
				sent = CityJobTests.Sent("Alliance:banByAdmin", () => Assert.True(UICamera.Tap(blocked.transform.Find("unblockBtn").gameObject)));
				// 10017 is Hrolf's uid in the seed.
				Assert.Equal("10017", sent["banned_uid"].ToString());
				Assert.Equal("unban", sent["operate"].ToString());
			});
		}

		[Fact]
		public void DisbandingAsksFirstThenSendsIt()
		{
			AtHome(dlg =>
			{
				TapHome(dlg, "mManageRoot/m_LeaderButtons/disbandBtn");
				MessageBoxWith2Buttons box = AllianceTests.Opened<MessageBoxWith2Buttons>();
				// The request goes out only on the box's yes. 30001 is Iron Wolves' alliance id in
				// the seed.
				Hashtable sent = CityJobTests.Sent("Alliance:disbandAlliance", () => Assert.True(UICamera.Tap(box.yes.gameObject)));
				Assert.Equal("30001", sent["alliance_id"].ToString());
				// One frame passes, after which the alliance dialog is no longer shown.
				PlayerLoop.Frame();
				Assert.False(dlg.gameObject.activeInHierarchy);
			});
		}

		[Fact]
		public void BoardListsCommentsNewestFirstAndSendsTheTypedOne()
		{
			AtHome(dlg =>
			{
				TapHome(dlg, "mOverviewRoot/boardBtn");
				AllianceBoardDialog board = AllianceTests.Opened<AllianceBoardDialog>();
				// The board's two seeded comments arrive after the dialog opens.
				BootTests.Until(() => board.m_Table.GetComponentsInChildren<AllianceBoardItemRenderer>().Length == 2);
				board.m_Input.value = "Wood for ore?";
				// OnSendMessage is called directly, sending the input's text as content.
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
				TapHome(dlg, "mOverviewRoot/boardBtn");
				AllianceBoardDialog board = AllianceTests.Opened<AllianceBoardDialog>();
				BootTests.Until(() => board.m_Table.GetComponentsInChildren<AllianceBoardItemRenderer>().Length == 2);
				// Brenna's row is found by name, so the test does not depend on where her comment
				// sits in the table.
				AllianceBoardItemRenderer brenna = Array.Find(board.m_Table.GetComponentsInChildren<AllianceBoardItemRenderer>(), r => r.m_UserName.text == "Brenna");
				// Tapping the row, closing its menu and tapping again shows that the menu opens
				// again after being closed.
				Assert.True(UICamera.Tap(brenna.gameObject));
				AllianceTests.TapClose(AllianceTests.Opened<AllianceBoardMenuPopup>());
				Assert.True(UICamera.Tap(brenna.gameObject));
				AllianceBoardMenuPopup menu = AllianceTests.Opened<AllianceBoardMenuPopup>();
				Assert.Equal("KICK", AllianceTests.Label(menu, "m_Kick"));
				// The leader may kick an officer, and need not invite one who is in the alliance.
				Assert.True(menu.m_Kick.gameObject.activeSelf);
				Assert.False(menu.m_Invite.gameObject.activeSelf);
				Hashtable sent = CityJobTests.Sent("Alliance:kickUserFromAlliance", () => Assert.True(UICamera.Tap(menu.m_Kick.gameObject)));
				// Kicking sends the member's uid, 10011 for Brenna.
				Assert.Equal("10011", sent["kicked_uid"].ToString());
			});
		}

		[Fact]
		public void MailToAllGoesToTheMembersButTheBlockedAndTheSender()
		{
			AtHome(dlg =>
			{
				TapHome(dlg, "mManageRoot/m_OfficerButtons/mailBtn");
				MailComposeDlg compose = AllianceTests.Opened<MailComposeDlg>();
				// The recipients are filled after the dialog opens. Three of them means the sender
				// and the blocked member are left out of the seed's members.
				BootTests.Until(() => compose.recipientParent.transform.childCount == 3);
				compose.mailContentInputLabel.value = "Rally at dawn";
				Hashtable sent = CityJobTests.Sent("Mail:sendAllianceMail", () => Assert.True(UICamera.Tap(compose.sendBtn.gameObject)));
				Assert.Equal("Rally at dawn", sent["text"].ToString());
			});
		}

		[Fact]
		public void HelpListsTheMembersRequestsAndHelpAllSendsIt()
		{
			BootTests.InTheCity(server, () =>
			{
				// The help button is found by its path under the public HUD.
				Assert.True(UICamera.Tap(UI.UIManager.inst.publicHUD.transform.Find("mHelpBtn").gameObject));
				AllianceHelpRequestDlg help = AllianceTests.Opened<AllianceHelpRequestDlg>();
				// The seed's two help requests arrive after the dialog opens; rows[0] is the
				// upgrade request checked below.
				BootTests.Until(() => help.GetComponentsInChildren<AllianceHelpRequestItem>().Length == 2);
				AllianceHelpRequestItem[] rows = help.GetComponentsInChildren<AllianceHelpRequestItem>();
				Assert.Equal("Upgrade to level 4: Stronghold", rows[0].m_TaskLabel.text);
				// Helped once by Corwin out of five.
				Assert.Equal("1/5", rows[0].m_HelpCountLabel.text);
				// Help all is shown while there are requests the player can still help with.
				Assert.True(help.m_HelpAllButton.activeSelf);
				Hashtable sent = CityJobTests.Sent("Alliance:helpMembers", () => Assert.True(UICamera.Tap(help.m_HelpAllButton)));
				Assert.Equal("30001", sent["alliance_id"].ToString());
			});
		}

		[Fact]
		public void CustomizeChangesTheLanguageAndRenamesTheAlliancesFortress()
		{
			AtHome(dlg =>
			{
				TapHome(dlg, "mManageRoot/m_LeaderButtons/customizeBtn");
				AllianceCustomizeDialog customize = AllianceTests.Opened<AllianceCustomizeDialog>();
				// Tapping the fortress header opens its section, showing a row for the alliance's
				// fortress under its current name.
				Assert.True(UICamera.Tap(customize.m_FortressHeader.gameObject));
				AllianceChangeFortressItemRenderer fortress = customize.m_FortressHeader.m_Grid.GetComponentInChildren<AllianceChangeFortressItemRenderer>();
				Assert.Equal("Wolf Den", fortress.m_NameLabel.text);
				fortress.m_NameInput.value = "Wolf Keep";
				// isOkay must be true for the typed name before the change button is tapped.
				Assert.True(fortress.isOkay);
				Hashtable sent = CityJobTests.Sent("Alliance:changeFortressName", () => Assert.True(UICamera.Tap(customize.m_FortressHeader.m_ChangeButton.gameObject)));
				// fortress_names maps each fortress id, as text, to its new name. "1" is the
				// fortress shown as Wolf Den.
				Assert.Equal("Wolf Keep", ((Hashtable)sent["fortress_names"])["1"].ToString());

				Assert.True(UICamera.Tap(customize.m_LanguageHeader.gameObject));
				// A frame passes so the language grid's toggles are laid out before they are read.
				PlayerLoop.Frame();
				UIToggle[] languages = customize.m_LanguageHeader.m_Grid.GetComponentsInChildren<UIToggle>();
				// The first toggle, the alliance's current language, starts on. Tapping the second
				// sends de at once, with no confirm.
				Assert.True(languages[0].value);
				sent = CityJobTests.Sent("Alliance:setupAllianceInfo", () => Assert.True(UICamera.Tap(languages[1].gameObject)));
				Assert.Equal("de", sent["language"].ToString());
			});
		}

		[Fact]
		public void StoreSellsItsStockForHonorAndStocksFromTheFund()
		{
			AtHome(dlg =>
			{
				TapHome(dlg, "mOverviewRoot/storeBtn");
				AllianceStore store = AllianceTests.Opened<AllianceStore>();
				// The honor stock is filled after the store opens. The first of its two items is
				// the food, with 6 in stock.
				BootTests.Until(() => store.m_HonorPanel.m_Grid.GetComponentsInChildren<AllianceStoreHonorItem>().Length == 2);
				AllianceStoreHonorItem food = store.m_HonorPanel.m_Grid.GetComponentInChildren<AllianceStoreHonorItem>();
				Assert.Equal("6", food.m_ItemQuantity.text);
				// Tapping, closing and tapping again shows that the buy dialog opens again after
				// being closed.
				Assert.True(UICamera.Tap(food.gameObject));
				AllianceTests.TapClose(AllianceTests.Opened<AllianceHonorBuyDialog>());
				Assert.True(UICamera.Tap(food.gameObject));
				AllianceHonorBuyDialog buy = AllianceTests.Opened<AllianceHonorBuyDialog>();
				buy.m_Input.value = "3";
				Hashtable sent = CityJobTests.Sent("AllianceStore:buyAllianceStoreItem", () => Assert.True(UICamera.Tap(buy.m_BuyButton.gameObject)));
				Assert.Equal("3", sent["quantity"].ToString());

				// m_Toggles[1] turns on the fund panel, whose items stock the store from the
				// alliance fund.
				Assert.True(UICamera.Tap(store.m_Toggles[1].gameObject));
				AllianceStoreFundItem[] shop = store.m_FundPanel.m_Grid.GetComponentsInChildren<AllianceStoreFundItem>();
				// The wood needs alliance level 5: locked at level 3.
				Assert.True(Array.Find(shop, i => i.m_ItemName.text == "1K Wood").m_LockPanel.activeSelf);
				Assert.True(UICamera.Tap(Array.Find(shop, i => i.m_ItemName.text == "1K Food").gameObject));
				AllianceTests.TapClose(AllianceTests.Opened<AllianceFundBuyDialog>());
				Assert.True(UICamera.Tap(Array.Find(shop, i => i.m_ItemName.text == "1K Food").gameObject));
				AllianceFundBuyDialog stock = AllianceTests.Opened<AllianceFundBuyDialog>();
				stock.m_Input.value = "5";
				sent = CityJobTests.Sent("AllianceStore:addItemToStore", () => Assert.True(UICamera.Tap(stock.m_BuyButton.gameObject)));
				// 12001 is the internal id of the 1K Food item that was tapped.
				Assert.Equal("12001", sent["internalId"].ToString());
				Assert.Equal("5", sent["quantity"].ToString());
			});
		}

		[Fact]
		public void GiftsOpenFromTheOverviewAndOpenAGift()
		{
			AtHome(dlg =>
			{
				// The overview counts the seed's two gifts.
				Assert.Equal("2", dlg.mOverviewRoot.m_GiftLabel.text);
				Assert.True(UICamera.Tap(dlg.mOverviewRoot.transform.Find("giftsBtn").gameObject));
				AllianceGiftsDlg gifts = AllianceTests.Opened<AllianceGiftsDlg>();
				BootTests.Until(() => gifts.GetComponentsInChildren<AllianceGiftItem>().Length == 2);
				// 450 points: level 1 of the 1,000 that level 2 needs.
				Assert.Equal("Gift Level 1 : 450 / 1000", gifts.mGiftLevelLabel.text);
				// The closed gift is the one whose open button is still shown.
				AllianceGiftItem closed = Array.Find(gifts.GetComponentsInChildren<AllianceGiftItem>(), g => g.mOpenBtn.activeSelf);
				Hashtable sent = CityJobTests.Sent("Gift:openAllianceGift", () => Assert.True(UICamera.Tap(closed.mOpenBtn)));
				Assert.Equal("1", sent["gift_id"].ToString());

				// At the highest gift level (3 from 3,000 points) there is no next level: the bar is full.
				UI.UIManager.inst.CloseDlg();
				PlayerLoop.Frame();
				// The points are set on the client's own alliance record, which the reopened
				// dialog reads. No request is sent for them.
				DB.DBManager.inst.DB_Alliance.Get(30001).giftPoints = 3000;
				Assert.True(UICamera.Tap(dlg.mOverviewRoot.transform.Find("giftsBtn").gameObject));
				gifts = AllianceTests.Opened<AllianceGiftsDlg>();
				BootTests.Until(() => gifts.GetComponentsInChildren<AllianceGiftItem>().Length == 2);
				// The points show with a thousands separator, the level's mark without one. The
				// bar is full at 3,000 of 3000.
				Assert.Equal("Gift Level 3 : 3,000 / 3000", gifts.mGiftLevelLabel.text);
				Assert.Equal(1f, gifts.mGiftLevelBar.fillAmount);
			});
		}

		// The tech dialog's slots, once the researches have come.
		static AllianceTechSlot[] TechSlots(AllianceDlg dlg)
		{
			// The tech dialog's grid sits at panel/allianceGrid. Its two slots are filled only
			// after the researches arrive.
			TapHome(dlg, "mOverviewRoot/techBtn");
			AllianceTechDlg tech = AllianceTests.Opened<AllianceTechDlg>();
			Transform grid = tech.transform.Find("panel/allianceGrid");
			BootTests.Until(() => grid.GetComponentsInChildren<AllianceTechSlot>().Length == 2);
			return grid.GetComponentsInChildren<AllianceTechSlot>();
		}

		[Fact]
		public void TechListsTheTiersResearchesAndMarksOne()
		{
			AtHome(dlg =>
			{
				AllianceTechSlot[] slots = TechSlots(dlg);
				Assert.Equal("March Size", slots[0].techName.text);
				// 350 of 1000 is March Size's total donated so far against its level's need.
				Assert.Equal("350/1000", slots[0].progressText.text);
				// Gathering is the marked research.
				Assert.False(slots[0].mark.activeSelf);
				Assert.True(slots[1].mark.activeSelf);
				Hashtable sent = CityJobTests.Sent("AllianceTech:mark", () => Assert.True(UICamera.Tap(slots[0].transform.Find("markBtn").gameObject)));
				// 14101 is March Size's research id, the first slot that was tapped.
				Assert.Equal("14101", sent["research_id"].ToString());
			});
		}

		[Fact]
		public void DonatingSendsTheChosenDonationAndTheRankingListsTheDonors()
		{
			AtHome(dlg =>
			{
				// Tapping the first slot, March Size, opens its donate dialog.
				Assert.True(UICamera.Tap(TechSlots(dlg)[0].gameObject));
				AllianceTechDonateDlg donate = AllianceTests.Opened<AllianceTechDonateDlg>();
				// donateItems[1], the second donation choice, is worth 500.
				Assert.Equal("500", donate.donateItems[1].donateValue.text);
				// 350 donated: 150 into the second of five stages of 200; the level's effect and the next's.
				Assert.Equal("150/200", donate.exp.text);
				// 150 of 200 is 0.75; the bar's value is compared to three decimal places.
				Assert.Equal(0.75f, donate.progressbar.value, 3);
				Assert.Equal("March Size +500", donate.currentValue.text);
				Assert.Equal("March Size +1,000", donate.nextValue.text);
				Assert.Equal("Raises the number of troops each member sends in a march.", donate.allianceDesc.text);
				Hashtable sent = CityJobTests.Sent("AllianceTech:donate", () => Assert.True(UICamera.Tap(donate.donateItems[1].transform.Find("donateBtn").gameObject)));
				// index is the position of the chosen donation among donateItems, here 1 for the
				// 500 choice.
				Assert.Equal("1", sent["index"].ToString());
				Assert.Equal("14101", sent["research_id"].ToString());
				// The donate dialog is tapped closed, then CloseDlg closes the tech dialog. One
				// frame lets both go before the ranking is opened.
				AllianceTests.TapClose(donate);
				UI.UIManager.inst.CloseDlg();
				PlayerLoop.Frame();

				TapHome(dlg, "mOverviewRoot/rankingBtn");
				AllianceDonateRankPopUp ranking = AllianceTests.Opened<AllianceDonateRankPopUp>();
				// The ranking rows arrive after it opens. Brenna heads the first list.
				BootTests.Until(() => ranking.tableContainer.GetComponentsInChildren<AllianceDonateRankItem>().Length == 2);
				Assert.Equal("Brenna", ranking.tableContainer.GetComponentsInChildren<AllianceDonateRankItem>()[0].playerName.text);
				// The weekly tab asks for its ranking; the close button closes it.
				Assert.Equal("WEEKLY", AllianceTests.Label(ranking.bar, "buttons1"));
				CityJobTests.Sent("Alliance:getRank", () => Assert.True(UICamera.Tap(ranking.bar.buttons[1].gameObject)));
				// SelectedIndex follows the tapped tab.
				Assert.Equal(1, ranking.bar.SelectedIndex);
				// Two tabs tapped before their answers come: only the last one's rows are listed.
				int answers = 0;
				// The handler counts getRank answers. It is added before the two taps so both
				// answers are counted, and removed after, so it does not outlive this test on the
				// shared hub.
				Action<object> heard = payload => answers++;
				MessageHub.inst.GetPortByAction("Alliance:getRank").AddEvent(heard);
				Assert.True(UICamera.Tap(ranking.bar.buttons[2].gameObject));
				Assert.True(UICamera.Tap(ranking.bar.buttons[0].gameObject));
				BootTests.Until(() => answers == 2);
				MessageHub.inst.GetPortByAction("Alliance:getRank").RemoveEvent(heard);
				// After both answers only two rows are listed.
				Assert.Equal(2, ranking.tableContainer.GetComponentsInChildren<AllianceDonateRankItem>().Length);
				AllianceTests.TapClose(ranking);
			});
		}

		// From the war room that the home's war button opens, once its entries are listed.
		void AtTheWarRoom(Action<AllianceWar_MainDlg, AllianceWar_MainDlg_Slot[]> check)
		{
			AtHome(dlg =>
			{
				// The war button's tap runs inside Sent for Alliance:loadWarList; its arguments
				// are not checked.
				CityJobTests.Sent("Alliance:loadWarList", () => TapHome(dlg, "mOverviewRoot/warBtn"));
				AllianceWar_MainDlg war = AllianceTests.Opened<AllianceWar_MainDlg>();
				// The war room's four entries are listed after its answer comes.
				BootTests.Until(() => war.GetComponentsInChildren<AllianceWar_MainDlg_Slot>().Length == 4);
				check(war, war.GetComponentsInChildren<AllianceWar_MainDlg_Slot>());
			});
		}

		[Fact]
		public void WarRoomListsTheRallyAndTheMarchesByStartTime()
		{
			AtTheWarRoom((war, slots) =>
			{
				// The no-war view stays hidden while there are entries.
				Assert.False(war.transform.Find("NoWarContainer").gameObject.activeSelf);
				// Brenna's rally began first, then Dorian's attack on the player, then the player's on Dorian,
				// then the player's rally on Garrick.
				Assert.IsType<AllianceWar_MainDlg_City_Rally_Attack>(slots[0]);
				Assert.IsType<AllianceWar_MainDlg_City_March_Defense>(slots[1]);
				Assert.IsType<AllianceWar_MainDlg_City_March_Attack>(slots[2]);
				Assert.IsType<AllianceWar_MainDlg_City_Rally_Attack>(slots[3]);
				// In a rally slot the rally's leader is named above, with the alliance tag, and
				// its target below.
				Assert.Equal("[IWF]Brenna", slots[0].transform.Find("aboveList/targetName").GetComponent<UILabel>().text);
				Assert.Equal("Dorian", slots[0].transform.Find("belowList/targetName").GetComponent<UILabel>().text);
				Assert.Equal("[IWF]Aldric", slots[1].transform.Find("leftName").GetComponent<UILabel>().text);
			});
		}

		[Fact]
		public void JoiningARallySendsTheTroopsChosenForItsPlace()
		{
			AtTheWarRoom((war, slots) =>
			{
				// BT_detail opens the rally's popup.
				Assert.True(UICamera.Tap(slots[0].transform.Find("BT_detail").gameObject));
				PopupRallyDlg rally = AllianceTests.Opened<PopupRallyDlg>();
				// Three open places and a locked one.
				AllianceRallyEmptySlotItem[] places = rally.GetComponentsInChildren<AllianceRallyEmptySlotItem>();
				Assert.Equal(4, places.Length);
				Assert.True(UICamera.Tap(places[0].joinBt.gameObject));
				MarchAllocDlg march = AllianceTests.Opened<MarchAllocDlg>();
				// A frame lets the march dialog fill before its march button's handler is called
				// directly.
				PlayerLoop.Frame();
				Hashtable sent = CityJobTests.Sent("Rally:joinRally", () => march.OnMarchButtonClick());
				// 70001 is Brenna's rally in the seed. troops maps each troop type to the count
				// sent, 50 of infantry_t1.
				Assert.Equal("70001", sent["rally_id"].ToString());
				Assert.Equal("50", ((Hashtable)sent["troops"])["infantry_t1"].ToString());
			});
		}

		[Fact]
		public void TheLeaderCancelsHisRallyAfterTheConfirm()
		{
			AtTheWarRoom((war, slots) =>
			{
				Assert.True(UICamera.Tap(slots[0].transform.Find("BT_detail").gameObject));
				PopupRallyDlg rally = AllianceTests.Opened<PopupRallyDlg>();
				// Only a rally's leader may disband it: Brenna's shows no disband button.
				BootTests.Until(() => rally.rallyInfo.leaderName.text.Length > 0);
				Assert.Equal("[IWF] Brenna", rally.rallyInfo.leaderName.text);
				Assert.False(rally.rallyInfo.disband.gameObject.activeSelf);
				// Brenna's rally popup is closed, and a frame passes before the player's own rally
				// is opened.
				UI.UIManager.inst.CloseDlg();
				PlayerLoop.Frame();

				// slots[3] is the player's rally on Garrick.
				Assert.True(UICamera.Tap(slots[3].transform.Find("BT_detail").gameObject));
				rally = AllianceTests.Opened<PopupRallyDlg>();
				BootTests.Until(() => rally.rallyInfo.leaderName.text.Length > 0);
				Assert.Equal("[IWF] Aldric", rally.rallyInfo.leaderName.text);
				// The rally holds 300 troops of the 4,000 it can take.
				Assert.Equal("300/4,000", rally.rallyInfo.troopsCount.text);
				// Brenna's joined row opens to its send-home button, which asks first.
				AllianceRallyJoinedSlotItem brenna = rally.GetComponentInChildren<AllianceRallyJoinedSlotItem>();
				Assert.Equal("Brenna", brenna.playerName.text);
				Assert.True(UICamera.Tap(brenna.gameObject));
				Assert.True(UICamera.Tap(brenna.disband.gameObject));
				DoubleButtonPopup ask = AllianceTests.Opened<DoubleButtonPopup>();
				// BTN_rightButton is the confirm of the question. Sending home carries the
				// member's uid, 10011 for Brenna.
				Hashtable sent = CityJobTests.Sent("rally:repatriate", () => Assert.True(UICamera.Tap(ask.transform.Find("BTN_rightButton").gameObject)));
				Assert.Equal("10011", sent["cancel_uid"].ToString());
				PlayerLoop.Frame();
				// After a frame the player's rally offers its disband button, which asks through
				// its own popup.
				Assert.True(UICamera.Tap(rally.rallyInfo.disband.gameObject));
				DoubleButtonPopup confirm = AllianceTests.Opened<DoubleButtonPopup>();
				sent = CityJobTests.Sent("Rally:cancelRally", () => Assert.True(UICamera.Tap(confirm.transform.Find("BTN_rightButton").gameObject)));
				// 70002 is the player's rally in the seed.
				Assert.Equal("70002", sent["rally_id"].ToString());
			});
		}

		// From the trade dialog that the marketplace's circle button opens, once its requests are listed.
		void AtTheMarket(Action<AllianceTradeDlg, AllianceTradeRequestItem[]> check)
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(20, "id_market");
				AllianceTradeDlg dlg = AllianceTests.Opened<AllianceTradeDlg>();
				// The request rows share mRequestItem's parent. The check waits until at least one
				// is listed.
				BootTests.Until(() => dlg.mRequestItem.transform.parent.GetComponentsInChildren<AllianceTradeRequestItem>().Length > 0);
				check(dlg, dlg.mRequestItem.transform.parent.GetComponentsInChildren<AllianceTradeRequestItem>());
			});
		}

		[Fact]
		public void AskingForResourcesSendsTheChosenOneAndListsTheRequestToCancel()
		{
			AtTheMarket((dlg, rows) =>
			{
				// rows[0] is Brenna's open request.
				Assert.Equal("Brenna", rows[0].mPlayerName.text);
				// The seed's stronghold (level 2) unlocks food, wood and ore, not silver.
				Assert.Equal(3, dlg.mRequestType.GetComponentsInChildren<UIButton>().Length);
				// The type tabs run food, wood, ore: buttons1 is wood and buttons[0] is food.
				Assert.Equal("WOOD", AllianceTests.Label(dlg.mRequestType, "buttons1"));
				Assert.True(UICamera.Tap(dlg.mRequestType.buttons[0].gameObject));
				Hashtable sent = CityJobTests.Sent("Alliance:askForTradeHelp", () => Assert.True(UICamera.Tap(dlg.mRequestBtn.gameObject)));
				Assert.Equal("food", sent["class"].ToString());
				// The player's request box shows as used once the request has gone through.
				BootTests.Until(() => dlg.mRequestBoxUsed.activeSelf);
				// The player's own request is listed second, after Brenna's.
				AllianceTradeRequestItem mine = dlg.mRequestItem.transform.parent.GetComponentsInChildren<AllianceTradeRequestItem>()[1];
				Assert.Equal("food_icon", mine.mNeedIcon.spriteName);
				sent = CityJobTests.Sent("Alliance:cancelTradeHelp", () => Assert.True(UICamera.Tap(mine.mCancelBtn)));
				// 92002 is the job id of the player's new food request, which cancel sends.
				Assert.Equal("92002", sent["job_id"].ToString());
			});
		}

		[Fact]
		public void SendingResourcesOffersTheTypedAmountsCappedByTheStock()
		{
			AtTheMarket((dlg, rows) =>
			{
				// Tapping, closing and tapping again shows that the send popup opens again after
				// being closed.
				Assert.True(UICamera.Tap(rows[0].mSendBtn));
				AllianceTests.TapClose(AllianceTests.Opened<AllianceSendResources>());
				Assert.True(UICamera.Tap(rows[0].mSendBtn));
				AllianceSendResources popup = AllianceTests.Opened<AllianceSendResources>();
				UIInput[] inputs = popup.GetComponentsInChildren<UIInput>();
				// inputs[1] takes wood and inputs[2] ore, matching the keys of the resource table
				// sent below.
				inputs[1].value = "500";
				// Ore weighs 5 a unit: with 500 of the 10,000 load taken, 9,000 ore is cut to 1,900.
				inputs[2].value = "9000";
				// After a frame the ore is capped: 10,000 load less the 500 of wood leaves 9,500,
				// and 9,500 / 5 = 1,900 ore.
				PlayerLoop.Frame();
				Hashtable sent = CityJobTests.Sent("Alliance:offerTradeHelp", () => Assert.True(UICamera.Tap(popup.transform.Find("m_SendButton").gameObject)));
				// help_uid is the uid of the member whose request is answered, 10011 for Brenna.
				Assert.Equal("10011", sent["help_uid"].ToString());
				Hashtable resource = (Hashtable)sent["resource"];
				Assert.Equal("500", resource["wood"].ToString());
				Assert.Equal("1900", resource["ore"].ToString());
			});
		}
	}
}
