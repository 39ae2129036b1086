/*
 * Checks the empty states a seed player meets from the city: no incoming marches, no event, no
 * alliance help. Tests tap a building and then its circle button, or a HUD button found by child
 * name, run a frame, and inspect the opened dialog. Where nothing should open, the count of active
 * dialogs under the UI root is taken before and after the tap and must match.
 */
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// What the seed player (no march coming, none sent, no event running, in no alliance) sees from the
	// city: the watchtower's list of incoming marches, the HUD's marches and events buttons, and the
	// alliance's help requests.
	[Collection("PlayerLoop")]
	public class WatchJobTests : IClassFixture<GameServerFixture>
	{
		readonly GameServerFixture server;

		public WatchJobTests(GameServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// Find looks only at direct children of the HUD; a missing name makes .gameObject throw.
		/// </summary>
		static GameObject HudButton(string name)
		{
			return UI.UIManager.inst.publicHUD.transform.Find(name).gameObject;
		}

		static int OpenDialogs()
		{
			// Without includeInactive, hidden dialogs are not counted, so only visible ones are
			// compared.
			return UI.UIManager.inst.uiRoot.GetComponentsInChildren<UI.Dialog>().Length;
		}

		[Fact]
		public void WatchtowerListsNoIncomingMarchAndShowsTheEmptyLabel()
		{
			BootTests.InTheCity(server, () =>
			{
				// Each tap is followed by a frame so the circle and then the dialog exist before
				// the next step.
				Assert.True(UICamera.Tap(CitadelSystem.inst.WatchTower.gameObject));
				PlayerLoop.Frame();
				Assert.True(UICamera.Tap(CityTouchCircle.Instance.transform.Find("id_watch").gameObject));
				PlayerLoop.Frame();
				WatchtowerMarchListPanel list = UnityEngine.Object.FindObjectOfType<WatchtowerMarchesDialog>()
					.m_MarchListPanel.GetComponent<WatchtowerMarchListPanel>();
				Assert.True(list.m_NoMarchLabel.gameObject.activeSelf);
				Assert.False(list.ignoreAllArea.activeSelf);
				// The empty label is on, the ignore-all area is off and the list has no rows.
				Assert.Equal(0, list.m_ListPanel.transform.childCount);
			});
		}

		[Fact]
		public void MarchesButtonOpensNothingAndOnlyRaisesTheHudsAction()
		{
			BootTests.InTheCity(server, () =>
			{
				int dialogs = OpenDialogs();
				Assert.True(UICamera.Tap(HudButton("mMarchesBtn")));
				PlayerLoop.Frame();
				Assert.Equal(dialogs, OpenDialogs());

				int raised = 0;
				// The HUD's handler is replaced; the second tap must call it exactly once, without
				// a frame.
				UI.UIManager.inst.publicHUD.onMarchesBtnPressed = () => raised++;
				UICamera.Tap(HudButton("mMarchesBtn"));
				Assert.Equal(1, raised);
			});
		}

		[Fact]
		public void EventsButtonOpensNothingWhileNoEventRuns()
		{
			BootTests.InTheCity(server, () =>
			{
				// Precondition: with no activity running, tapping events should open neither a
				// dialog nor the start popup.
				Assert.False(ActivityManager.Intance.isActivityExist);
				int dialogs = OpenDialogs();
				Assert.True(UICamera.Tap(HudButton("mEventsBtn")));
				PlayerLoop.Frame();
				Assert.Equal(dialogs, OpenDialogs());
				Assert.Null(UnityEngine.Object.FindObjectOfType<ActivityStartNotifyPopup>());
			});
		}

		[Fact]
		public void HelpRequestsOfNoAllianceShowTheEmptyItemAndNoHelpAll()
		{
			BootTests.InTheCity(server, () =>
			{
				Assert.True(UICamera.Tap(HudButton("mHelpBtn")));
				PlayerLoop.Frame();
				AllianceHelpRequestDlg dlg = UnityEngine.Object.FindObjectOfType<AllianceHelpRequestDlg>();
				// The list is built once the member info request answers.
				BootTests.Until(() => !dlg.m_HelpAllButton.activeSelf);
				// Until returns once the help-all button is hidden, and the empty item and an
				// empty table confirm no requests.
				Assert.False(dlg.m_HelpAllButton.activeSelf);
				Assert.True(dlg.m_NoDataItem.activeSelf);
				Assert.Equal(0, dlg.m_Table.transform.childCount);
			});
		}
	}
}
