/*
 * Runs option flows in a booted city against the default-seed server: using an item from the
 * inventory, turning the music off from the profile's settings dialog, and switching one
 * notification type off. Screens are reached only by taps, through ItemJobTests.Tapped and
 * UICamera.Tap. The two settings tests restore what they change in finally blocks, so later tests
 * in the PlayerLoop collection start from the same settings.
 */
using System.Collections;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Option jobs from the city: using an item from the item store, the settings dialog from the lord's
	// profile, and its notification settings popup.
	[Collection("PlayerLoop")]
	public class OptionJobTests : IClassFixture<GameServerFixture>
	{
		readonly GameServerFixture server;

		public OptionJobTests(GameServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// Opens the lord profile from the HUD's hero mini dialog, then the settings dialog from
		/// the profile's settingBtn child; it needs a booted city.
		/// </summary>
		static SettingDlg Settings()
		{
			PlayerProfileDlg profile = ItemJobTests.Tapped<PlayerProfileDlg>(UI.UIManager.inst.publicHUD.heroMiniDlg.gameObject);
			return ItemJobTests.Tapped<SettingDlg>(profile.transform.Find("settingBtn").gameObject);
		}

		[Fact]
		public void FoodItemUsedThroughThePopupSendsItsIdAndCountAndTheAnswerClosesThePopup()
		{
			BootTests.InTheCity(server, () =>
			{
				ItemStore store = ItemJobTests.Tapped<ItemStore>(UI.UIManager.inst.publicHUD.mInventoryBtn.gameObject);
				ItemGroupRenderer row = store.itemStoreDlg.table.GetComponentInChildren<ItemGroupRenderer>();
				Assert.True(UICamera.Tap(row.itemRenderers[0].gameObject));
				// Tapping the first item of the first row selects item 10001, which the popup then
				// shows as 3 owned.
				Assert.Equal(10001, row.SelectedItemId);
				ItemUseOrBuyPopup popup = ItemJobTests.Tapped<ItemUseOrBuyPopup>(row.useBt.gameObject);
				Assert.Equal("3", popup.ownLabel.text);

				Hashtable sent = null;
				// The listener is added before the tap, so it hears the server's echo of the use
				// request and can read the id and amount that were sent.
				MessageHub.inst.GetPortByAction("Item:useConsumableItem").AddEvent(payload => sent = payload as Hashtable);
				Assert.True(UICamera.Tap(popup.useBtn.gameObject));
				BootTests.Until(() => sent != null);
				Assert.Equal("10001", sent["item_id"].ToString());
				Assert.Equal("1", sent["amount"].ToString());
				// One more frame lets the popup close on the answer before the lookup.
				PlayerLoop.Frame();
				Assert.Null(Object.FindObjectOfType<ItemUseOrBuyPopup>());
				// The bag's new count is the server's to send: the echo leaves it.
				Assert.Equal(3, ItemBag.Instance.GetItemCount(10001));
			});
		}

		[Fact]
		public void ProfileSettingsTurnTheMusicOffAndSaveIt()
		{
			BootTests.InTheCity(server, () =>
			{
				SettingDlg dlg = Settings();
				Assert.True(UICamera.Tap(dlg.tabSettingMenuContent.transform.Find("settingBtn").gameObject));
				Assert.True(dlg.tabSettingContent.activeSelf);
				// The page's toggles start with the frame after it shows.
				PlayerLoop.Frame();
				Assert.True(dlg.musicOff.value);
				try
				{
					Assert.True(UICamera.Tap(dlg.musicOff.gameObject));
					Assert.True(SettingManager.Instance.IsMusicOff);
					// Reading music_play back from PlayerPrefs shows the change was saved, not
					// only set in memory.
					Assert.Equal(1, PlayerPrefs.GetInt("music_play"));
				}
				finally
				{
					// Restores the music setting even when an assert fails, because SettingManager
					// outlives this test.
					SettingManager.Instance.IsMusicOff = false;
				}
			});
		}

		[Fact]
		public void SettingsMenuOpensTheNotificationPopupAndARowSwitchesItsTypeOff()
		{
			BootTests.InTheCity(server, () =>
			{
				SettingDlg dlg = Settings();
				NotificationSettingPopup popup = ItemJobTests.Tapped<NotificationSettingPopup>(dlg.tabSettingMenuContent.transform.Find("notificationBtn").gameObject);
				// The third row (index 2) is the one labelled Mail.
				NotificationSettingItem mail = popup.grid.GetComponentsInChildren<NotificationSettingItem>()[2];
				Assert.Equal("Mail", mail.title.text);
				try
				{
					Assert.True(UICamera.Tap(mail.toggle.gameObject));
					// Tapping that row's toggle turns notification type 3 off.
					Assert.False(NotificationManager.Instance.IsOpen(3));
				}
				finally
				{
					// Replaces the notification config with an empty Hashtable, whatever the
					// asserts did.
					NotificationManager.Instance.SetConfig(new Hashtable());
				}
			});
		}
	}
}
