/*
 * Each test boots into the city against the default-seed server and finds screens with Shown,
 * which returns the first active component of a type under the UI root, or null. Taps go through
 * UICamera.Tap. Where a screen waits on a server answer the test uses BootTests.Until; otherwise
 * it runs a single PlayerLoop frame. The mail tests share InTheMailbox, which waits for the six
 * seeded rows before running its check. The chat test opens a second RtmClient to hear the line on
 * the kingdom's group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rtm;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The seed player's daily sign-in, quests, mail and chat, each reached from the city as a player
	// reaches it: the sign-in popup that opens at the start, and the HUD's quest, mail and chat buttons.
	[Collection("PlayerLoop")]
	public class SocialJobTests : IClassFixture<GameServerFixture>
	{
		readonly GameServerFixture server;

		public SocialJobTests(GameServerFixture server)
		{
			this.server = server;
		}

		static T Shown<T>() where T : Component
		{
			// Keeps only components in an active hierarchy; the null it returns when none is shown
			// is what the closing asserts test.
			return UI.UIManager.inst.uiRoot.GetComponentsInChildren<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
		}

		[Fact]
		public void SignInPopupCollectsTodaysRewardThenCloses()
		{
			BootTests.InTheCity(server, () =>
			{
				SignPopup popup = Shown<SignPopup>();
				// Not signed in today: the first day's slot waits for Collect.
				Assert.True(popup.m_Collect.isEnabled);
				// The day count starts at 0; the colour tags wrap the number.
				Assert.Equal("Signed in [00FF00]0[-] days in a row", popup.m_Tip.text);

				Assert.True(UICamera.Tap(popup.m_Collect.gameObject));
				// The answer's rewards fly in over the HUD.
				BootTests.Until(() => UI.UIManager.inst.ui2DOverlayCamera.GetComponentInChildren<RewardsCollectionAnimator>() != null);
				Assert.NotNull(UI.UIManager.inst.ui2DOverlayCamera.GetComponentInChildren<RewardsCollectionAnimator>());

				Assert.True(UICamera.Tap(popup.transform.Find("CloseButton").gameObject));
				// One frame lets the close finish before checking that the popup is gone.
				PlayerLoop.Frame();
				Assert.Null(Shown<SignPopup>());
			});
		}

		[Fact]
		public void QuestButtonListsTheRecommendedAndCommonQuestsAndATapShowsItsDetail()
		{
			BootTests.InTheCity(server, () =>
			{
				Assert.True(UICamera.Tap(UI.UIManager.inst.publicHUD.mQuestBtn));
				// The dialog is looked up after a frame, once the tap has built it.
				PlayerLoop.Frame();
				QuestNew_Dlg dlg = Shown<QuestNew_Dlg>();
				Assert.Equal("Upgrade the Stronghold to level 3", dlg.recommendQuest.questName.text);
				// Only active entries count, because quest slots without a quest stay in the list,
				// hidden.
				Assert.Equal(new[] { "Train 50 infantry", "Build a second farm" },
					dlg.commonQuests.Where(q => q.gameObject.activeSelf).Select(q => q.questName.text).ToArray());
				// The recommended quest is selected first.
				Assert.Equal("Upgrade the Stronghold to level 3", dlg.questDetail.questInstructionsTitle.text);
				// Reward names are picked by the label named rewardName, which skips the
				// container's other labels.
				Assert.Equal(new[] { "1K Food", "Food" }, dlg.questDetail.rewardContainer.GetComponentsInChildren<UILabel>().Where(l => l.name == "rewardName").Select(l => l.text));

				Assert.True(UICamera.Tap(dlg.commonQuests[1].gameObject));
				Assert.Equal("Build a second farm", dlg.questDetail.questInstructionsTitle.text);
				// Selecting a common quest moves the selected mark off the recommended quest.
				Assert.True(dlg.commonQuests[1].selectedMark.activeSelf);
				Assert.False(dlg.recommendQuest.selectedMark.activeSelf);
			});
		}

		// From the mailbox that the HUD's mail button opens, once the server's list is in.
		void InTheMailbox(Action<MailMainDlg, Func<string[]>> check)
		{
			BootTests.InTheCity(server, () =>
			{
				Assert.True(UICamera.Tap(UI.UIManager.inst.publicHUD.transform.Find("mMailBtn").gameObject));
				MailMainDlg mailbox = Shown<MailMainDlg>();
				// rows reads the active labels anew on each call, so it sees the grid as it fills.
				Func<string[]> rows = () => mailbox.mailGrid.GetComponentsInChildren<UILabel>().Where(l => l.gameObject.activeSelf).Select(l => l.text).ToArray();
				// The checks run only once the server's list has filled the grid with all six
				// mails.
				BootTests.Until(() => rows().Length == 6);
				check(mailbox, rows);
			});
		}

		[Fact]
		public void MailButtonListsTheMailsNewestFirstAndARowOpensItsThreadAsRead()
		{
			InTheMailbox((mailbox, rows) =>
			{
				Assert.Equal(new[] { "Bertram: Iron for grain?", "Cedric: Welcome to the kingdom!", "Council: The Council sends you supplies for the road ahead.",
					"Report: Bertram attacked your city and was driven back.", "Report: Your troops gathered 1200 food.",
					"Council: Your rank in the tournament earns these rewards." }, rows());
				// Mail 501 starts out unread; the test waits for it to turn read after its thread
				// opens.
				AbstractMailEntry mail = PlayerData.inst.mail.mailsById[501];
				Assert.False(mail.isRead);

				Assert.True(UICamera.Tap(mailbox.mailGrid.transform.GetChild(0).gameObject));
				MailHistrotyDlg thread = Shown<MailHistrotyDlg>();
				Assert.Equal("Bertram", thread.titleLabel.text);
				Assert.Equal(new[] { "Greetings, neighbour.", "Iron for grain?" },
					thread.contentTable.GetComponentsInChildren<MailEntryView>().Select(e => e.contentLabel.text).ToArray());
				// The older mail is next; there is none newer.
				Assert.True(thread.nextBtn.isEnabled);
				Assert.False(thread.preBtn.isEnabled);
				BootTests.Until(() => mail.isRead);
				Assert.True(mail.isRead);
			});
		}

		[Fact]
		public void ComposedMailToANameTheServerDoesNotKnowIsRefused()
		{
			InTheMailbox((mailbox, rows) =>
			{
				Assert.True(UICamera.Tap(mailbox.transform.Find("composeBtn").gameObject));
				MailComposeDlg compose = Shown<MailComposeDlg>();
				// Send starts disabled and is enabled only after a recipient and some content are
				// entered.
				Assert.False(compose.sendBtn.isEnabled);
				compose.inputLabel.value = "Dorian";
				// Submit commits the typed name as a recipient.
				compose.inputLabel.Submit();
				compose.mailContentInputLabel.value = "Deal, 500 ore.";
				Assert.True(compose.sendBtn.isEnabled);

				Assert.True(UICamera.Tap(compose.sendBtn.gameObject));
				// The server knows no such player, so the recipient is dropped and the player told; the
				// box's okay closes it.
				BootTests.Until(() => Shown<MessageBoxWith1Button>() != null);
				// Send turns disabled again because the refused recipient was removed.
				Assert.False(compose.sendBtn.isEnabled);
				Assert.True(UICamera.Tap(Shown<MessageBoxWith1Button>().okay.gameObject));
				Assert.Null(Shown<MessageBoxWith1Button>());
				// The compose dialog stays open after the message box closes.
				Assert.NotNull(Shown<MailComposeDlg>());
			});
		}

		[Fact]
		public void RecipientsRemovedOneAfterAnotherLeaveTheComposeDialog()
		{
			InTheMailbox((mailbox, rows) =>
			{
				Assert.True(UICamera.Tap(mailbox.transform.Find("composeBtn").gameObject));
				MailComposeDlg compose = Shown<MailComposeDlg>();
				foreach (string name in new[] { "Cedric", "Bertram" })
				{
					compose.inputLabel.value = name;
					compose.inputLabel.Submit();
				}
				// A frame lets the recipient entries be built before they are read.
				PlayerLoop.Frame();
				Func<string[]> shown = () => compose.GetComponentsInChildren<RecipientEntry>().Select(r => r.recipient.text).ToArray();

				// Each tap removes the current first entry, so the name added first goes first.
				Assert.True(UICamera.Tap(compose.GetComponentsInChildren<RecipientEntry>()[0].removeBtn.gameObject));
				PlayerLoop.Frame();
				Assert.Equal(new[] { "Bertram" }, shown());
				Assert.True(UICamera.Tap(compose.GetComponentsInChildren<RecipientEntry>()[0].removeBtn.gameObject));
				PlayerLoop.Frame();
				Assert.Empty(shown());
			});
		}

		[Fact]
		public void ChatLineSentInTheKingdomChannelShowsAndReachesItsListeners()
		{
			BootTests.InTheCity(server, () =>
			{
				// Another player on the kingdom's channel of the same chat service.
				List<string> heard = new List<string>();
				// A second RtmClient on NetApi's first push host records every message body it
				// hears on group 30001.
				RtmClient other = new RtmClient(NetApi.inst.PushSystemHosts[0].ToString(), 10002);
				other.OnMessage += msg => heard.Add(msg.Body);
				other.JoinGroup(30001);
				// Connect is not awaited; the later wait on heard covers its setup.
				other.Connect(ok => { });
				try
				{
					Assert.True(UICamera.Tap(UI.UIManager.inst.publicHUD.chatMiniDlg.gameObject));
					Chat.ChatDlg chat = Shown<Chat.ChatDlg>();
					chat.input.value = "Hello kingdom";
					chat.input.Submit();
					// The local line shows at once, prefixed with the player's name, and the input
					// is cleared.
					Assert.Equal("Aldric: Hello kingdom", chat.messageList.text);
					Assert.Equal("", chat.input.value);
					BootTests.Until(() => heard.Count > 0);
					// Exactly one message must arrive, and it must carry the text.
					Assert.Contains("Hello kingdom", Assert.Single(heard));
				}
				finally
				{
					// Closes the second client even when an assert fails.
					other.Close();
				}
			});
		}
	}
}
