/*
 * Exercises the mailbox, leaderboards, profiles, settings, account, chat rooms, contacts and
 * megaphone broadcasts from the city against the default seed. Most steps go through Tap, which
 * taps a button and polls with BootTests.Until until the expected view is active under the UI
 * root. Mailbox waits for the six mails and returns a finder for a mail row by sender. Some tests
 * feed data straight into the database, talk on a second RTM connection or post to the server's
 * push endpoint to make the game react. The alliance chat class at the end uses the alliance seed
 * instead.
 */
using System.Collections;
using System.Linq;
using System.Net.Http;
using UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The mailbox's badge, delete, copy, reports and rewards, the leaderboards, profiles, settings,
	// the account, the chat's rooms and contacts and the broadcasts, each reached from the city as a
	// player reaches them, against the seed player and its social overlay (stubs/GameServer/data/player/social.json).
	[Collection("PlayerLoop")]
	public class MailProfileChatJobTests : IClassFixture<GameServerFixture>
	{
		readonly GameServerFixture server;

		public MailProfileChatJobTests(GameServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// GetComponentsInChildren without includeInactive returns only components on active
		/// objects. The first whose object is active in the hierarchy is returned, or null if none.
		/// Only views under uiRoot are searched, so toasts on the overlay camera are looked up
		/// separately.
		/// </summary>
		internal static T Shown<T>() where T : Component
		{
			return UIManager.inst.uiRoot.GetComponentsInChildren<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
		}

		internal static T Tap<T>(GameObject button) where T : Component
		{
			// The tap must be taken, and the poll then waits for T to become active, not just for
			// the next frame.
			Assert.True(UICamera.Tap(button));
			BootTests.Until(() => Shown<T>() != null);
			return Shown<T>();
		}

		internal static GameObject Part(Component view, string path)
		{
			// Throws if the path does not exist under the view, failing at the step that used it.
			return view.transform.Find(path).gameObject;
		}

		// The mailbox with the server's six mails in; the row whose text starts with the sender's name.
		internal static MailMainDlg Mailbox(out System.Func<string, GameObject> row)
		{
			// Waits until all six mails are loaded, so rows are never looked up in a half-filled
			// list.
			MailMainDlg mailbox = Tap<MailMainDlg>(Part(UIManager.inst.publicHUD, "mMailBtn"));
			BootTests.Until(() => PlayerData.inst.mail.mailsById.Count == 6);
			// The finder reads the grid afresh on every call, so it sees rows added or removed
			// since. First throws if no label starts with the sender's name and a colon.
			row = sender => mailbox.mailGrid.GetComponentsInChildren<UILabel>().First(l => l.text.StartsWith(sender + ":")).gameObject;
			return mailbox;
		}

		static SettingDlg SettingsMenu()
		{
			// Settings are reached through the profile dialog opened from the HUD portrait.
			PlayerProfileDlg profile = Tap<PlayerProfileDlg>(UIManager.inst.publicHUD.heroMiniDlg.gameObject);
			return Tap<SettingDlg>(Part(profile, "settingBtn"));
		}

		[Fact]
		public void MailBadgeCountsTheUnreadAndAThreadsDeleteTakesItOut()
		{
			BootTests.InTheCity(server, () =>
			{
				BootTests.Until(() => UIManager.inst.publicHUD.mMailBadge.activeSelf);
				// The badge counts two unread mails.
				Assert.Equal("2", UIManager.inst.publicHUD.mMailBadgeCount.text);
				System.Func<string, GameObject> row;
				Mailbox(out row);
				MailHistrotyDlg thread = Tap<MailHistrotyDlg>(row("Cedric"));

				// Deleting from the thread removes mail 502 from the local store and leaves the
				// mailbox shown.
				Assert.True(UICamera.Tap(Part(thread, "deleteBtn")));
				BootTests.Until(() => !PlayerData.inst.mail.mailsById.ContainsKey(502));
				Assert.False(PlayerData.inst.mail.mailsById.ContainsKey(502));
				Assert.NotNull(Shown<MailMainDlg>());
			});
		}

		[Fact]
		public void FavouritesTabListsOnlyTheFavouriteMailsAndTheInboxAllAgain()
		{
			BootTests.InTheCity(server, () =>
			{
				System.Func<string, GameObject> row;
				MailMainDlg mailbox = Mailbox(out row);
				// Each call lists the texts of every label in the grid at that moment.
				System.Func<string[]> rows = () => mailbox.mailGrid.GetComponentsInChildren<UILabel>().Select(l => l.text).ToArray();
				Assert.True(UICamera.Tap(Part(mailbox, "favoritesTab")));
				BootTests.Until(() => rows().Length == 1);
				Assert.Equal(new[] { "Cedric: The ford is north of the mill." }, rows());

				Assert.True(UICamera.Tap(Part(mailbox, "inboxTab")));
				// Back on the inbox tab, the grid's label count returns to 7.
				BootTests.Until(() => rows().Length == 7);
				Assert.Equal(7, rows().Length);
			});
		}

		[Fact]
		public void ComposedMailToAKnownPlayerIsSentAndTheComposeDialogCloses()
		{
			BootTests.InTheCity(server, () =>
			{
				System.Func<string, GameObject> row;
				MailComposeDlg compose = Tap<MailComposeDlg>(Part(Mailbox(out row), "composeBtn"));
				compose.inputLabel.value = "Cedric";
				// Submit commits the typed recipient before the body is filled in.
				compose.inputLabel.Submit();
				compose.mailContentInputLabel.value = "Meet at the river.";

				Assert.True(UICamera.Tap(compose.sendBtn.gameObject));
				// The send has gone through when the compose dialog closes and no one-button
				// message box, the error path, is shown.
				BootTests.Until(() => Shown<MailComposeDlg>() == null);
				Assert.Null(Shown<MessageBoxWith1Button>());
				Assert.NotNull(Shown<MailMainDlg>());
			});
		}

		[Fact]
		public void ThreadLineCopiesAndTranslatesAndTheStarMakesItAFavourite()
		{
			BootTests.InTheCity(server, () =>
			{
				System.Func<string, GameObject> row;
				Mailbox(out row);
				MailHistrotyDlg thread = Tap<MailHistrotyDlg>(row("Bertram"));
				MailEntryView line = thread.contentTable.GetComponentsInChildren<MailEntryView>().Last();
				ClipboardPopup copy = Tap<ClipboardPopup>(line.contentLabel.gameObject);
				Assert.True(UICamera.Tap(Part(copy, "copyBtn")));
				// The copy button puts the line's text into the system clipboard.
				Assert.Equal("Iron for grain?", GUIUtility.systemCopyBuffer);
				// The popup is opened again to check that its close button dismisses it too.
				copy = Tap<ClipboardPopup>(line.contentLabel.gameObject);
				Assert.True(UICamera.Tap(Part(copy, "closeBtn")));
				BootTests.Until(() => Shown<ClipboardPopup>() == null);
				Assert.Null(Shown<ClipboardPopup>());

				Assert.True(UICamera.Tap(line.translateTip.gameObject));
				// Waits until the tip leaves its "Original" text, then expects "Translated".
				BootTests.Until(() => line.translateTip.text != "Original");
				Assert.Equal("Translated", line.translateTip.text);

				// The star marks the mail a favourite once the server has it, with a toast.
				Assert.True(UICamera.Tap(thread.starBtn.gameObject));
				// The toast is under the overlay camera, not uiRoot, so Shown would not find it.
				BootTests.Until(() => UIManager.inst.ui2DOverlayCamera.GetComponentInChildren<StandardToast>() != null);
				Assert.True(PlayerData.inst.mail.mailsById[501].isFavorite);
				Assert.Equal("The mail is among your favourites.", UIManager.inst.ui2DOverlayCamera.GetComponentInChildren<StandardToast>().transform.Find("content").GetComponent<UILabel>().text);
			});
		}

		[Fact]
		public void ReportMailsOpenTheBattleReportAndTheGatheringReport()
		{
			BootTests.InTheCity(server, () =>
			{
				System.Func<string, GameObject> row;
				Mailbox(out row);
				// The "Report" row's parent holds the row's labels. The battle report is the one
				// mentioning an attack, and the gathering report the one mentioning gathering.
				AllianceMailPopup battle = Tap<AllianceMailPopup>(row("Report").transform.parent.GetComponentsInChildren<UILabel>().First(l => l.text.Contains("attacked")).gameObject);
				// The reader defended and won.
				Assert.True(battle.winLbl.gameObject.activeSelf);
				Assert.Equal("Aldric", battle.mywaroverview.playername.text);
				Assert.Equal("Bertram", battle.otherwaroverview.playername.text);
				// The battle popup is closed through its handler directly before the next report
				// opens.
				battle.OnCloseBtnPressed();

				OtherReportPopup gathering = Tap<OtherReportPopup>(row("Report").transform.parent.GetComponentsInChildren<UILabel>().First(l => l.text.Contains("gathered")).gameObject);
				Assert.Equal("Your troops gathered 1200 food.", gathering.contentLabel.text);
			});
		}

		[Fact]
		public void SystemMailShowsItsRewardsAndClaimsThem()
		{
			BootTests.InTheCity(server, () =>
			{
				System.Func<string, GameObject> row;
				Mailbox(out row);
				SystemMailPopup mail = Tap<SystemMailPopup>(row("Council"));
				Assert.Equal("The Council sends you supplies for the road ahead.", mail.content.text);
				// Each reward is on its own line as name and count.
				Assert.Equal("Megaphone x2\nGold x50", mail.rewards.text);
				Assert.True(mail.claimBtn.isEnabled);

				Assert.True(UICamera.Tap(mail.claimBtn.gameObject));
				// An attachment_status of 2 marks the rewards as claimed, and the claim button
				// turns off with it.
				BootTests.Until(() => PlayerData.inst.mail.mailsById[503].attachment_status == 2);
				Assert.Equal(2, PlayerData.inst.mail.mailsById[503].attachment_status);
				Assert.False(mail.claimBtn.isEnabled);
			});
		}

		[Fact]
		public void LeaderboardRowOpensThePlayersCardWhoseMailButtonAddressesHim()
		{
			BootTests.InTheCity(server, () =>
			{
				PlayerProfileDlg profile = Tap<PlayerProfileDlg>(UIManager.inst.publicHUD.heroMiniDlg.gameObject);
				LeaderBoardDlg boards = Tap<LeaderBoardDlg>(Part(profile, "leaderBoardBtn"));
				OptionItem individualPower = boards.GetComponentsInChildren<OptionItem>().First(o => o.optText.text == "INDIVIDUAL POWER");
				LeaderBoardDetailDlg board = Tap<LeaderBoardDetailDlg>(individualPower.gameObject);
				// Waits for all three rows. They come in board order, and the reader's own row is
				// last.
				BootTests.Until(() => board.GetComponentsInChildren<LeaderDetailItem>().Length == 3);
				Assert.Equal(new[] { "Bertram", "Cedric", "Aldric" }, board.GetComponentsInChildren<LeaderDetailItem>().Select(r => r.Name.text));

				LeaderBoardPlayerInfo card = Tap<LeaderBoardPlayerInfo>(board.GetComponentsInChildren<LeaderDetailItem>()[0].gameObject);
				Assert.Equal("Bertram", card.playerName.text);
				Assert.Equal("3400", card.playerPower.text);
				// The block label is hidden on this player's card.
				Assert.False(card.blockLabel.gameObject.activeInHierarchy);
				Assert.True(UICamera.Tap(Part(card, "closeBtn")));
				BootTests.Until(() => Shown<LeaderBoardPlayerInfo>() == null);
				// The card is opened again after its close, and its mail button starts a mail
				// addressed to that player only.
				card = Tap<LeaderBoardPlayerInfo>(board.GetComponentsInChildren<LeaderDetailItem>()[0].gameObject);
				MailComposeDlg compose = Tap<MailComposeDlg>(card.emailBtn.gameObject);
				Assert.Equal(new[] { "Bertram" }, compose.GetComponentsInChildren<RecipientEntry>().Select(r => r.recipient.text));
			});
		}

		[Fact]
		public void AnotherPlayersProfileShowsTheServersRowForHim()
		{
			BootTests.InTheCity(server, () =>
			{
				System.Func<string, GameObject> row;
				Mailbox(out row);
				MailEntryView line = Tap<MailHistrotyDlg>(row("Bertram")).contentTable.GetComponentsInChildren<MailEntryView>().Last();
				// The portrait of the thread's last line offers profile, add contact and block, in
				// that order.
				MailContactFunctionPopUp functions = Tap<MailContactFunctionPopUp>(line.portraitBtn.gameObject);
				Assert.Equal(new[] { "PROFILE", "ADD CONTACT", "BLOCK" }, new[] { functions.btn1, functions.btn2, functions.btn3 }.Select(b => b.GetComponentInChildren<UILabel>().text));
				PlayerProfileDlgDetail detail = Tap<PlayerProfileDlgDetail>(functions.btn1.gameObject);
				// Waits for the server's profile to fill the name before the other fields are
				// read.
				BootTests.Until(() => detail.info.nameValue.text == "Bertram");
				Assert.Equal("Iron for grain", detail.info.mottoValue.text);
				Assert.Equal("3400", detail.info.powerValue.text);
				Assert.Equal("Kingdom #1", detail.info.kingdomValue.text);
				Assert.True(detail.otherView.activeSelf);
			});
		}

		[Fact]
		public void RenameChecksTheNameWithTheServerBeforeItCanBeBought()
		{
			BootTests.InTheCity(server, () =>
			{
				PlayerProfileDlg profile = Tap<PlayerProfileDlg>(UIManager.inst.publicHUD.heroMiniDlg.gameObject);
				PlayerProfileRenamePopup rename = Tap<PlayerProfileRenamePopup>(Part(profile, "renameBtn"));
				Assert.Equal("500", rename.mGetAndUseBtnValue.text);
				// A short run first, so the popup is settled before the name is typed.
				PlayerLoop.Run(0.2f);
				rename.mPlayerNameInput.value = "Aldwin";
				// Typing disables the buy button at once. It comes back on only after the server's
				// name check, with the green tick.
				Assert.False(rename.mGetAndUseBtn.isEnabled);
				BootTests.Until(() => rename.mGetAndUseBtn.isEnabled);
				Assert.Equal("green_tick", rename.mStatusSprite.spriteName);
			});
		}

		[Fact]
		public void PortraitTappedInTheGalleryIsCentredAndCanBeBought()
		{
			BootTests.InTheCity(server, () =>
			{
				PlayerProfileDlg profile = Tap<PlayerProfileDlg>(UIManager.inst.publicHUD.heroMiniDlg.gameObject);
				PlayerProfileDlgDetail detail = Tap<PlayerProfileDlgDetail>(Part(profile, "moreInfoBtn"));
				PlayerProfileChangePortraitDlg portraits = Tap<PlayerProfileChangePortraitDlg>(Part(detail, "selfView/portraitBtn"));
				Assert.False(portraits.mGetAndUseBtn.isEnabled);

				// Tapping portrait 3 selects it: the buy button turns on and the portrait's block
				// overlay hides.
				Assert.True(UICamera.Tap(portraits.galleryGrid.transform.Find("3").gameObject));
				Assert.True(portraits.mGetAndUseBtn.isEnabled);
				Assert.False(portraits.galleryGrid.transform.Find("3/zBlock").gameObject.activeSelf);
			});
		}

		[Fact]
		public void ProfileDetailsShownAgainAfterABoughtPortraitListTheirRowsOnce()
		{
			BootTests.InTheCity(server, () =>
			{
				PlayerProfileDlg profile = Tap<PlayerProfileDlg>(UIManager.inst.publicHUD.heroMiniDlg.gameObject);
				bool answered = false;
				// The flag is set by any answer to loadUserProfile. The finally block removes the
				// listener even when a wait fails.
				System.Action<object> seen = _ => answered = true;
				HubPort port = MessageHub.inst.GetPortByAction("player:loadUserProfile");
				port.AddEvent(seen);
				try
				{
					PlayerProfileDlgDetail detail = Tap<PlayerProfileDlgDetail>(Part(profile, "moreInfoBtn"));
					System.Func<int> rows = () => detail.detailTableSelf.GetComponentsInChildren<Icon>().Length;
					BootTests.Until(() => answered);
					// The row count after the first answer, to compare once the view has been
					// refilled.
					int count = rows();
					Assert.True(count > 0);

					PlayerProfileChangePortraitDlg portraits = Tap<PlayerProfileChangePortraitDlg>(Part(detail, "selfView/portraitBtn"));
					Assert.True(UICamera.Tap(portraits.galleryGrid.transform.Find("3").gameObject));
					GoldConsumePopup confirm = Tap<GoldConsumePopup>(portraits.mGetAndUseBtn.gameObject);
					// Reset just before confirming, so the next wait ends only on the answer that
					// follows the purchase.
					answered = false;
					Assert.True(UICamera.Tap(Part(confirm, "ConfirmButton")));
					BootTests.Until(() => answered);
					PlayerLoop.Frame();
					// The same detail view is still shown, and its row count is unchanged, so
					// refilling did not add rows twice.
					Assert.Same(detail, Shown<PlayerProfileDlgDetail>());
					Assert.Equal(count, rows());
				}
				finally
				{
					port.RemoveEvent(seen);
				}
			});
		}

		[Fact]
		public void LanguageChangeAskedAndDeclinedKeepsTheLanguage()
		{
			BootTests.InTheCity(server, () =>
			{
				SettingDlg settings = SettingsMenu();
				Assert.True(UICamera.Tap(Part(settings, "tabSettingMenuContent/languageBtn")));
				PlayerLoop.Frame();
				UIToggle[] languages = settings.languageGrid.GetComponentsInChildren<UIToggle>();
				// The music-off marker is hidden in the settings.
				Assert.False(settings.musicOff.gameObject.activeInHierarchy);
				Assert.Equal(new[] { "English", "Deutsch" }, languages.Select(t => t.GetComponentInChildren<UILabel>().text));

				// Choosing the second language asks to restart. Answering no closes the prompt and
				// leaves the first language selected.
				Assert.True(UICamera.Tap(languages[1].gameObject));
				MessageBoxWith2Buttons prompt = Shown<MessageBoxWith2Buttons>();
				Assert.Equal("The game restarts to apply this setting.", prompt.content.text);
				Assert.True(UICamera.Tap(prompt.no.gameObject));
				Assert.Null(Shown<MessageBoxWith2Buttons>());
				Assert.True(languages[0].value);
			});
		}

		[Fact]
		public void SettingsAccountIconShowsThePlayersAccount()
		{
			BootTests.InTheCity(server, () =>
			{
				AccountDialog account = Tap<AccountDialog>(Part(SettingsMenu(), "accountIcon"));
				Assert.Equal("Aldric", account.playerName.text);
				Assert.Equal("10001", account.playerId.text);
				// The account id shown must match AccountManager's.
				Assert.Equal(AccountManager.Instance.AccountId, account.accountId.text);
			});
		}

		[Fact]
		public void ChatRoomTabShowsTheSeedRoomItsSettingsAndMembers()
		{
			BootTests.InTheCity(server, () =>
			{
				Chat.ChatDlg chat = Tap<Chat.ChatDlg>(UIManager.inst.publicHUD.chatMiniDlg.gameObject);
				// The room tab shows the seed's room and opens its settings panel.
				Assert.True(UICamera.Tap(Part(chat, "roomBtn")));
				Assert.Equal("Knights", chat.channelName.text);
				Assert.True(UICamera.Tap(Part(chat, "roomSettingBtn")));
				Assert.True(chat.roomSetting.gameObject.activeSelf);
				Assert.Equal("Welcome, knights", chat.roomSetting.transform.Find("welText").GetComponent<UILabel>().text);
				Assert.True(UICamera.Tap(Part(chat.roomSetting, "closeBtn")));
				Assert.False(chat.roomSetting.gameObject.activeSelf);
				Assert.True(UICamera.Tap(Part(chat, "roomMembersBtn")));
				// Members are listed in this order, with the reader first.
				Assert.Equal(new[] { "Aldric", "Cedric", "Bertram" }, chat.roomMembers.GetComponentsInChildren<ChatRoomMemberBar>().Select(b => b.transform.Find("playerName").GetComponent<UILabel>().text));
			});
		}

		[Fact]
		public void RoomJoinedInTheGameHearsWhatItsMembersSay()
		{
			BootTests.InTheCity(server, () =>
			{
				// The room Traders (channel 40701) comes in while the game runs, as a join brings it.
				Hashtable room = new Hashtable { { "room_id", 701 }, { "uid", 10001 }, { "name", "Traders" }, { "title", "Buy and sell" }, { "chat_channel", 40701 } };
				// Feeds the room row into the database as a "set", with the timestamp in
				// milliseconds. The chat manager then has a channel for 40701.
				DB.DBManager.inst.ReciveDatas(new Hashtable { { "set", new Hashtable { { "chat_room", new ArrayList { room } } } } }, (long)NetServerTime.inst.ServerTimestamp * 1000);
				Chat.ChatChannel channel = GameEngine.Instance.ChatManager.GetChannel(40701);
				Assert.NotNull(channel);
				// Bertram, on his own connection, says something in the room.
				Rtm.RtmClient bertram = new Rtm.RtmClient((string)NetApi.inst.PushSystemHosts[0], 10002);
				bertram.Connect(null);
				Chat.ChatMessage line = new Chat.ChatMessage { senderUid = 10002, senderName = "Bertram", receiveChannelId = 40701, chatText = "Salt for sale" };
				// The group message is a JSON object with cmd "chat_message" and the encoded line
				// as payload.
				bertram.SendGroupMessage(40701, Utils.Object2Json(new Hashtable { { "cmd", "chat_message" }, { "payload", line.Encode() } }));
				// Half a second lets the game's connection receive the line before the other
				// connection is closed and the channel is checked.
				PlayerLoop.Run(0.5f);
				bertram.Close();
				Assert.Contains(channel.messages, m => m.chatText == "Salt for sale");
			});
		}

		[Fact]
		public void NewRoomsNameIsCheckedThenTheRoomIsAskedFor()
		{
			BootTests.InTheCity(server, () =>
			{
				Chat.ChatDlg chat = Tap<Chat.ChatDlg>(UIManager.inst.publicHUD.chatMiniDlg.gameObject);
				Assert.True(UICamera.Tap(Part(chat, "createRoomBtn")));
				// The create-room panel's name input and Next button.
				UIInput name = chat.createRoom.transform.Find("input").GetComponent<UIInput>();
				UIButton next = chat.createRoom.transform.Find("BT_Next").GetComponent<UIButton>();
				name.value = "Archers";
				// Next turns on only after the name has been checked, so the test waits for it.
				BootTests.Until(() => next.isEnabled);
				Assert.True(UICamera.Tap(next.gameObject));
				GameObject second = Part(chat, "createRoom2");
				Assert.True(second.activeSelf);
				// Next moves on to the second step and hides the first panel.
				Assert.False(chat.createRoom.gameObject.activeSelf);
			});
		}

		[Fact]
		public void ContactsListTheServersFriendsAndInvitations()
		{
			BootTests.InTheCity(server, () =>
			{
				Chat.ChatDlg chat = Tap<Chat.ChatDlg>(UIManager.inst.publicHUD.chatMiniDlg.gameObject);
				ContactDlg contacts = Tap<ContactDlg>(Part(chat, "contactsBtn"));
				// Waits for the server's contacts to land in the database before reading them.
				BootTests.Until(() => DB.DBManager.inst.DB_Contacts.friends.Count > 0);
				Assert.Equal(new[] { 10002L }, DB.DBManager.inst.DB_Contacts.friends);
				Assert.Equal(new[] { 10003L }, DB.DBManager.inst.DB_Contacts.beInvited);
				// The label shows the contact count as (1/1).
				Assert.Equal("(1/1)", contacts.transform.Find("contactNumber").GetComponent<UILabel>().text);
			});
		}

		[Fact]
		public void MegaphonePushShowsOverTheCity()
		{
			BootTests.InTheCity(server, () =>
			{
				// Waits for the megaphone view to exist before the push is sent, so the broadcast
				// is not missed.
				BootTests.Until(() => UIManager.inst.systemMegaphone != null);
				using (HttpClient http = new HttpClient())
				{
					// Posts a megaphone command to the fixture's push endpoint on its port and
					// blocks until the post completes.
					http.PostAsync("http://127.0.0.1:" + server.Port + "/push", new StringContent("{\"cmd\":\"megaphone\",\"payload\":{\"user_name\":\"Bertram\",\"message\":\"Iron for sale\"}}")).Wait();
				}
				BootTests.Until(() => UIManager.inst.systemMegaphone.gameObject.activeSelf);
				MegaphoneContentItemRenerer line = UIManager.inst.systemMegaphone.container.GetComponentInChildren<MegaphoneContentItemRenerer>();
				// The sender's name is followed by " : ".
				Assert.Equal("Bertram : ", line.userName.text);
				Assert.Equal("Iron for sale", line.content.text);
			});
		}
	}
}

namespace Game.Tests
{
	// The chat's alliance tab, against the alliance seed (its alliance's own chat channel).
	[Collection("PlayerLoop")]
	public class SocialAllianceJobTests : IClassFixture<AllianceSeedFixture>
	{
		/// <summary>
		/// The alliance-seed fixture. Its alliance's chat channel, 40001, is the one the second
		/// connection listens to.
		/// </summary>
		readonly AllianceSeedFixture server;

		public SocialAllianceJobTests(AllianceSeedFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void AllianceTabSendsTheLineToTheAlliancesChannel()
		{
			BootTests.InTheCity(server, () =>
			{
				System.Collections.Generic.List<string> heard = new System.Collections.Generic.List<string>();
				Rtm.RtmClient other = new Rtm.RtmClient(NetApi.inst.PushSystemHosts[0].ToString(), 10002);
				other.OnMessage += msg => heard.Add(msg.Body);
				// The group is joined before connecting, so the listener is in the channel once
				// the game's line is sent.
				other.JoinGroup(40001);
				other.Connect(ok => { });
				try
				{
					Assert.True(UICamera.Tap(UIManager.inst.publicHUD.chatMiniDlg.gameObject));
					Chat.ChatDlg chat = UIManager.inst.uiRoot.GetComponentInChildren<Chat.ChatDlg>();
					Assert.True(UICamera.Tap(chat.transform.Find("allianceBtn").gameObject));
					chat.input.value = "Hello alliance";
					chat.input.Submit();
					// The line shows in the dialog with the sender's name as soon as it is
					// submitted, before any echo arrives.
					Assert.Equal("Aldric: Hello alliance", chat.messageList.text);
					BootTests.Until(() => heard.Count > 0);
					// Exactly one message must be heard, and it must contain the submitted text.
					Assert.Contains("Hello alliance", Assert.Single(heard));
				}
				finally
				{
					other.Close();
				}
			});
		}
	}
}
