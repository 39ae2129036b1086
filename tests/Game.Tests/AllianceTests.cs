using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Alliances, for the seed player who is in none: from the city's alliance button, the dialog of
	// invitations and applications with its two pages, and the name check of an alliance to found.
	[Collection("PlayerLoop")]
	public class AllianceTests : IClassFixture<GameServerFixture>
	{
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
				Assert.True(UICamera.Tap(UI.UIManager.inst.publicHUD.mAllianceBtn));
				PlayerLoop.Frame();
				check(UnityEngine.Object.FindObjectOfType<AllianceJoinDlg>());
			});
		}

		[Fact]
		public void InvitationsDialogOpensOnReceivedInvitesAndItsTabShowsSentApplications()
		{
			InTheJoinDialog(join =>
			{
				join.OnInviteApply();
				PlayerLoop.Frame();
				AllianceMoreInvitesApplicantsDlg dlg = UnityEngine.Object.FindObjectOfType<AllianceMoreInvitesApplicantsDlg>();
				Assert.True(dlg.mInvitesRoot.activeSelf);
				Assert.False(dlg.mApplicantsRoot.activeSelf);
				// No invitation: the empty message shows and the badge does not.
				Assert.True(dlg.mAllianceInvitesPage.mNoDataMessage.activeSelf);
				Assert.False(dlg.mAllianceInvitesPage.mBadge.activeSelf);

				PageTabsMonitor tabs = dlg.GetComponentInChildren<PageTabsMonitor>();
				Assert.True(UICamera.Tap(tabs.buttons[1].gameObject));
				Assert.False(dlg.mInvitesRoot.activeSelf);
				Assert.True(dlg.mApplicantsRoot.activeSelf);
				Assert.True(dlg.mApplicationsSentPage.mNoDataMessage.activeSelf);
			});
		}

		[Fact]
		public void AllianceNameIsRefusedUnderThreeBytesElseCheckedByTheServer()
		{
			InTheJoinDialog(join =>
			{
				join.OnCreateAlliance();
				PlayerLoop.Frame();
				AllianceCreatePopup popup = UnityEngine.Object.FindObjectOfType<AllianceCreatePopup>();

				popup.m_NameInput.value = "ab";
				Assert.Equal("red_cross", popup.m_NameStatus.spriteName);
				Assert.False(popup.m_NameBusyIcon.gameObject.activeSelf);

				popup.m_NameInput.value = "Knights";
				Assert.Equal("7/20", popup.m_NameCount.text);
				Assert.True(popup.m_NameBusyIcon.gameObject.activeSelf);
				Assert.False(popup.m_CreateGoldButton.isEnabled);
				BootTests.Until(() => popup.m_NameStatus.spriteName == "green_tick");
				PlayerLoop.Frame();
				Assert.False(popup.m_NameBusyIcon.gameObject.activeSelf);
				Assert.True(popup.m_CreateGoldButton.isEnabled);
			});
		}
	}
}
