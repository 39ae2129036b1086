/*
 * Each test boots into the city against the default-seed server and opens screens with
 * MailProfileChatJobTests' Tap, Part and Mailbox helpers. It catches the outgoing request with
 * CityJobTests.Sent around a single tap, checks the payload's fields, then waits with
 * BootTests.Until for the screen's reaction to the server's answer. Rows are found by label text
 * through Row.
 */
using System;
using System.Collections;
using System.Linq;
using UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The room's settings and moderation, the contacts' answers, search and removal, the reports'
	// icons and the integral-reward mail, each reached from the city by taps against the seed player
	// and its social overlay (stubs/GameServer/data/player/social.json).
	[Collection("PlayerLoop")]
	public class SocialActionJobTests : IClassFixture<GameServerFixture>
	{
		readonly GameServerFixture server;

		public SocialActionJobTests(GameServerFixture server)
		{
			this.server = server;
		}

		static GameObject Part(Component view, string path)
		{
			// Delegates to MailProfileChatJobTests.Part, so both classes find a view's children
			// the same way.
			return MailProfileChatJobTests.Part(view, path);
		}

		// The row under the view whose label reads the text: the list's bar or the mailbox's row.
		static Transform Row(Component view, string text)
		{
			// First throws when no label under the view contains the text, so a missing row fails
			// right here. A label that is itself a button is the row; otherwise its parent is.
			UILabel label = view.GetComponentsInChildren<UILabel>().First(l => l.text.Contains(text));
			return label.GetComponent<UIButton>() != null ? label.transform : label.transform.parent;
		}

		[Fact]
		public void RoomSettingsSendTheTypedWelcomeAndSwitchesAndTheOwnerSilencesAMember()
		{
			BootTests.InTheCity(server, () =>
			{
				Chat.ChatDlg chat = MailProfileChatJobTests.Tap<Chat.ChatDlg>(UIManager.inst.publicHUD.chatMiniDlg.gameObject);
				Assert.True(UICamera.Tap(Part(chat, "roomBtn")));
				Assert.True(UICamera.Tap(Part(chat, "roomSettingBtn")));
				// The welcome text is set on the input's value rather than typed.
				Part(chat.roomSetting, "welInput").GetComponent<UIInput>().value = "Shields up, knights";
				Assert.True(UICamera.Tap(Part(chat.roomSetting, "BT_private")));
				// Sent returns the Chat:setupRoom payload caught while the Done tap runs.
				Hashtable sent = CityJobTests.Sent("Chat:setupRoom", () => Assert.True(UICamera.Tap(Part(chat.roomSetting, "BT_done"))));
				Assert.Equal("Shields up, knights", sent["title"]);
				Assert.Equal("2", sent["is_open"].ToString());
				Assert.Equal("1", sent["is_search"].ToString());

				Assert.True(UICamera.Tap(Part(chat, "roomMembersBtn")));
				Transform bertram = Row(chat.roomMembers, "Bertram");
				UILabel silence = bertram.Find("SilenceTitle").GetComponent<UILabel>();
				Assert.Equal("SILENCE", silence.text);
				sent = CityJobTests.Sent("Chat:silenceUser", () => Assert.True(UICamera.Tap(bertram.Find("BT_Silence").gameObject)));
				Assert.Equal("10002", sent["s_uid"].ToString());
				// The label flips only after the server's answer, so the test waits for it.
				BootTests.Until(() => silence.text == "UNSILENCE");
				Assert.Equal("UNSILENCE", silence.text);
			});
		}

		[Fact]
		public void ContactsAcceptAnInvitationInviteAFoundPlayerAndRemoveAFriend()
		{
			BootTests.InTheCity(server, () =>
			{
				Chat.ChatDlg chat = MailProfileChatJobTests.Tap<Chat.ChatDlg>(UIManager.inst.publicHUD.chatMiniDlg.gameObject);
				ContactDlg contacts = MailProfileChatJobTests.Tap<ContactDlg>(Part(chat, "contactsBtn"));
				// The contacts list fills from the server, so the test waits for the invitation
				// row before tapping its Accept.
				BootTests.Until(() => contacts.GetComponentsInChildren<UILabel>().Any(l => l.text == "Cedric"));
				Hashtable sent = CityJobTests.Sent("Player:acceptOrDenyContactsInvite", () => Assert.True(UICamera.Tap(Row(contacts, "Cedric").Find("BT_Accept").gameObject)));
				Assert.Equal("accept", sent["operate"]);
				Assert.Equal("10003", sent["contact_uid"].ToString());

				UIInput search = Part(contacts, "input").GetComponent<UIInput>();
				search.value = "Edm";
				Assert.True(Part(contacts, "BT_search").GetComponent<UIButton>().isEnabled);
				// The server's answer is its list of the players found.
				Assert.True(UICamera.Tap(Part(contacts, "BT_search")));
				// The found player's row appears only once the search answer is in.
				BootTests.Until(() => contacts.GetComponentsInChildren<UILabel>().Any(l => l.text == "Edmund"));
				sent = CityJobTests.Sent("Player:addOrRemoveContacts", () => Assert.True(UICamera.Tap(Row(contacts, "Edmund").Find("BT_invited").gameObject)));
				Assert.Equal("add", sent["operate"]);
				Assert.Equal("10004", sent["contact_uid"].ToString());

				// Each section's rows come from its own template: a friend's has no invitation's answers.
				Assert.Null(Row(contacts, "Bertram").Find("BT_Accept"));
				// BT_Manage shows the dialog's contactManager panel for that friend; its removeBtn
				// sends the remove and hides the panel again.
				Assert.True(UICamera.Tap(Row(contacts, "Bertram").Find("BT_Manage").gameObject));
				GameObject manager = Part(contacts, "contactManager");
				Assert.True(manager.activeSelf);
				sent = CityJobTests.Sent("Player:addOrRemoveContacts", () => Assert.True(UICamera.Tap(manager.transform.Find("removeBtn").gameObject)));
				Assert.Equal("remove", sent["operate"]);
				Assert.Equal("10002", sent["contact_uid"].ToString());
				Assert.False(manager.activeSelf);
			});
		}

		[Fact]
		public void ReportIconsMarkAFavouriteShareAndDeleteAfterAsking()
		{
			BootTests.InTheCity(server, () =>
			{
				Func<string, GameObject> row;
				MailMainDlg mailbox = MailProfileChatJobTests.Mailbox(out row);
				AllianceMailPopup battle = MailProfileChatJobTests.Tap<AllianceMailPopup>(Row(mailbox, "attacked").gameObject);
				// Guards against the time being formatted from a zero Unix timestamp, which prints
				// a 1970 date.
				Assert.DoesNotContain("1970", battle.time.text);
				Hashtable sent = CityJobTests.Sent("Mail:tagFavorite", () => Assert.True(UICamera.Tap(battle.favBaseIcon)));
				// The mails table maps the mail id "504" to 1.
				Assert.Equal("1", (sent["mails"] as Hashtable)["504"].ToString());
				Assert.True(battle.favIcon.activeSelf);
				// The seed player has no alliance to share with.
				Assert.True(UICamera.Tap(battle.shareIcon));
				Assert.Equal("Join an alliance to share reports.", UIManager.inst.toast.label.text);
				// Closes the battle popup directly so the gathering report can be opened from the
				// same mailbox.
				battle.OnCloseBtnPressed();

				OtherReportPopup gathering = MailProfileChatJobTests.Tap<OtherReportPopup>(Row(mailbox, "gathered").gameObject);
				DoubleButtonPopup confirm = MailProfileChatJobTests.Tap<DoubleButtonPopup>(gathering.delIcon);
				// The delete goes out only from the confirm box's right button.
				sent = CityJobTests.Sent("Mail:deleteMail", () => Assert.True(UICamera.Tap(Part(confirm, "BTN_rightButton"))));
				// Each id is converted to long, so the check holds whether the payload stores
				// ints, longs or numeric strings; the list must hold only 505.
				Assert.Equal(new object[] { 505L }, (sent["mail_ids"] as ArrayList).Cast<object>().Select(id => (object)Convert.ToInt64(id)));
				BootTests.Until(() => MailProfileChatJobTests.Shown<OtherReportPopup>() == null);
				// The mail is also dropped from the local store, not just hidden on screen.
				Assert.False(PlayerData.inst.mail.mailsById.ContainsKey(505));
			});
		}

		[Fact]
		public void IntegralRewardMailShowsItsRewardsClaimsThemAndCloses()
		{
			BootTests.InTheCity(server, () =>
			{
				Func<string, GameObject> row;
				MailMainDlg mailbox = MailProfileChatJobTests.Mailbox(out row);
				ActivityRewardsPopup rewards = MailProfileChatJobTests.Tap<ActivityRewardsPopup>(Row(mailbox, "tournament").gameObject);
				// The icons' labels read in pairs, name then amount.
				Assert.Equal(new[] { "Megaphone", "X1", "Gold", "+20" }, rewards.ric.icons.GetComponentsInChildren<UILabel>().Select(l => l.text));
				UIButton claim = rewards.btnCollection.GetComponent<UIButton>();
				Hashtable sent = CityJobTests.Sent("Mail:gainAttachment", () => Assert.True(UICamera.Tap(claim.gameObject)));
				Assert.Equal("507", sent["mail_id"].ToString());
				// Claim is disabled only after the answer, hence the wait.
				BootTests.Until(() => !claim.isEnabled);
				Assert.False(claim.isEnabled);

				// Closing through the popup's own closeBtn must leave no active
				// ActivityRewardsPopup.
				Assert.True(UICamera.Tap(Part(rewards, "closeBtn")));
				Assert.Null(MailProfileChatJobTests.Shown<ActivityRewardsPopup>());
			});
		}
	}
}
