/*
 * Drives the city's store, boost, equipment and leaderboard screens through taps and checks what
 * they show. Each test runs inside BootTests.InTheCity against the class's shared server fixture,
 * opens dialogs with ItemJobTests.Tapped, then reads labels and child counts. The gold store test
 * listens to the Unity log before tapping a pack, so it can wait for the payment refusal and then
 * confirm the gold total has not moved. The Collection attribute puts these tests with the other
 * "PlayerLoop" tests, and xUnit does not run tests of one collection in parallel.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Store and lord jobs from the city: the gold store from the HUD's gold, the boosts from the
	// stronghold's circle, the lord's equipment and the leaderboards from the profile.
	[Collection("PlayerLoop")]
	public class StoreJobTests : IClassFixture<GameServerFixture>
	{
		/// <summary>
		/// One fixture instance is created by xUnit for the whole class through IClassFixture and
		/// handed to every test's constructor.
		/// </summary>
		readonly GameServerFixture server;

		public StoreJobTests(GameServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// Taps the HUD's hero portrait and returns the profile dialog it opens; both profile tests
		/// start here.
		/// </summary>
		static PlayerProfileDlg Profile()
		{
			return ItemJobTests.Tapped<PlayerProfileDlg>(UI.UIManager.inst.publicHUD.heroMiniDlg.gameObject);
		}

		[Fact]
		public void GoldStoreListsThePacksAndAnUnpaidPurchaseIsRefusedAndGivesNoGold()
		{
			BootTests.InTheCity(server, () =>
			{
				IAPStoreDialog store = ItemJobTests.Tapped<IAPStoreDialog>(UI.UIManager.inst.publicHUD.mGoldValue.gameObject);
				IAPStoreItemRenderer[] packs = store.m_GoldGrid.GetComponentsInChildren<IAPStoreItemRenderer>();
				// Quantities are compared as displayed text, so the third pack keeps its thousands
				// separator.
				Assert.Equal(new[] { "100", "500", "1,200" }, packs.Select(p => p.m_Quantity.text));
				// The payment stand-in sells no product, so no price is known.
				Assert.Equal("N/A", packs[0].m_NormalPrice.text);

				// Stays null until a log line starting with "[Payment]" arrives; a later such line
				// would overwrite it.
				string refusal = null;
				Application.LogCallback listen = (text, stack, type) => { if (text.StartsWith("[Payment]")) refusal = text; };
				// The listener is attached before the tap, so a refusal logged while the tap is
				// still being handled is not missed.
				Application.logMessageReceived += listen;
				try
				{
					Assert.True(UICamera.Tap(packs[0].m_NormalButton.gameObject));
					BootTests.Until(() => refusal != null);
				}
				finally
				{
					// Removed in finally so the listener never outlives this test, even when Until
					// fails.
					Application.logMessageReceived -= listen;
				}
				Assert.Contains("gold_pack_1 was cancelled", refusal);
				// Half a second of frames gives any late gold update time to land before gold is
				// read.
				PlayerLoop.Run(0.5f);
				// 500 is the seed player's gold; the player data and the store's label must both
				// still show it.
				Assert.Equal("500", PlayerData.inst.userData.currency.gold.ToString());
				Assert.Equal("500", store.m_GoldCount.text);
			});
		}

		[Fact]
		public void StrongholdBoostButtonListsTheBoostTypesAndATypesItemsWithTheirPrice()
		{
			BootTests.InTheCity(server, () =>
			{
				// Tapping the stronghold opens the city touch circle, whose id_city_buff button is
				// then tapped.
				Assert.True(UICamera.Tap(CitadelSystem.inst.MStronghold.gameObject));
				BoostMenuDlg menu = ItemJobTests.Tapped<BoostMenuDlg>(CityTouchCircle.Instance.transform.Find("id_city_buff").gameObject);
				BoostMenuItem[] rows = menu.container.GetComponentsInChildren<BoostMenuItem>();
				Assert.Equal(new[] { "March Size", "Gathering Speed", "Peace Shield", "Anti-Scout" }, rows.Select(r => r.boostName.text));
				// Index 1 is "Gathering Speed" in the order asserted above.
				BoostMenuItem row = rows[1];
				// No boost runs: no time left is shown.
				Assert.False(row.remainTime.gameObject.activeSelf);

				BoostsItemsDlg items = ItemJobTests.Tapped<BoostsItemsDlg>(row.gameObject);
				// Single fails on an empty grid or on more than one renderer, so this also asserts
				// exactly one item.
				ShortCutItemRenderer item = items.grid.GetComponentsInChildren<ShortCutItemRenderer>().Single();
				Assert.Equal("8-Hour Gathering Boost", item.itemName.text);
				// The player owns none, so the buy button and its price are expected.
				Assert.Equal("x0", item.ownNum.text);
				Assert.True(item.buyBtn.gameObject.activeSelf);
				Assert.Equal("200", item.itemPrice.text);
			});
		}

		[Fact]
		public void ProfileChestSlotOpensTheEquipmentDialogEmptyForTheSeedHero()
		{
			BootTests.InTheCity(server, () =>
			{
				PlayerProfileDlg profile = Profile();
				PlayerEquipmentDialog dlg = ItemJobTests.Tapped<PlayerEquipmentDialog>(profile.transform.Find("equipment/chest").gameObject);
				Assert.Equal("Chest", dlg.transform.Find("m_ItemTypeName").GetComponent<UILabel>().text);
				// An empty grid, the left empty panel shown and the right normal panel hidden
				// together mark a hero with no chest item.
				Assert.Equal(0, dlg.transform.Find("m_ItemGrid").childCount);
				Assert.True(dlg.transform.Find("m_LeftEmpty").gameObject.activeSelf);
				Assert.False(dlg.transform.Find("m_RightNormal").gameObject.activeSelf);
			});
		}

		[Fact]
		public void ProfileOpensTheLeaderboardsAndABoardAsksTheServerForItsCategory()
		{
			BootTests.InTheCity(server, () =>
			{
				LeaderBoardDlg boards = ItemJobTests.Tapped<LeaderBoardDlg>(Profile().transform.Find("leaderBoardBtn").gameObject);
				OptionItem[] options = boards.grid.GetComponentsInChildren<OptionItem>();
				Assert.Equal(6, options.Length);

				Hashtable sent = null;
				// Subscribed before the tap so the request's payload is caught; a payload that is
				// not a Hashtable leaves sent null and Until keeps waiting.
				MessageHub.inst.GetPortByAction("Player:loadUserLeaderboard").AddEvent(payload => sent = payload as Hashtable);
				LeaderBoardDetailDlg detail = ItemJobTests.Tapped<LeaderBoardDetailDlg>(options[OptionItem.CATEGORY_PLAYER_POWER].gameObject);
				BootTests.Until(() => sent != null);
				Assert.Equal("power", sent["category"].ToString());
				// The detail dialog's title is the tapped option's own text.
				Assert.Equal(options[OptionItem.CATEGORY_PLAYER_POWER].optText.text, detail.titleLabel.text);
			});
		}
	}
}
