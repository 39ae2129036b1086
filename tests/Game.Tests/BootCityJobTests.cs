/*
 * Drives city and boot tasks across three fixtures: the default game server, one seeded for
 * alliances and one with a young hero. Each test enters the city through BootTests.InTheCity,
 * often closes the popups that appear on entry, and then taps named child objects. Those objects
 * are found through CityBuildingInfoJobTests.Child, TapFor and ItemJobTests.Tapped. Server pushes
 * are triggered over the fixture's HTTP endpoint, and data can be fed straight into DBManager.
 * Outgoing requests are caught with the Sent helpers so their parameters can be checked. Some
 * tests end by asserting that no CommonBlocker exists, turning an exception's error box into a
 * failure.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The boot's and the city's jobs that lacked a button or an answer: the pushed warning's button, the
	// lord's level-up button with its reward, the four buildings without a collider on an urban plot,
	// instant training and traps.
	[Collection("PlayerLoop")]
	public class BootCityJobTests : IClassFixture<GameServerFixture>
	{
		readonly GameServerFixture server;

		public BootCityJobTests(GameServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void PushedMarchCollisionWarnsAndItsOkButtonClosesTheWarning()
		{
			BootTests.InTheCity(server, () =>
			{
				// Closing the popups from entering the city means the single-button popup found
				// next can only be the pushed warning.
				UI.UIManager.inst.CloseAllPopup(null);
				// Posts a marchCollision push to the fixture's push endpoint. Result blocks until
				// the server answers, and EnsureSuccessStatusCode fails the test on a non-success
				// status. The payload's x 77 and y 412 come back in the text as X : 77 Y : 412.
				new System.Net.Http.HttpClient().PostAsync("http://127.0.0.1:" + server.Port + "/push",
					new System.Net.Http.StringContent("{\"cmd\":\"marchCollision\",\"payload\":{\"player\":\"Godwin\",\"x\":77,\"y\":412}}")).Result.EnsureSuccessStatusCode();
				SingleButtonPopup warning = null;
				// The assignment inside the condition keeps the popup once it appears, so no
				// second search is needed.
				BootTests.Until(() => (warning = UnityEngine.Object.FindObjectOfType<SingleButtonPopup>()) != null);
				Assert.Equal("Attention, The player Godwin is marching to X : 77 Y : 412", CityBuildingInfoJobTests.Child(warning, "LB_description").GetComponent<UILabel>().text);
				Assert.Equal("OK", CityBuildingInfoJobTests.Child(warning, "LB_buttonText").GetComponent<UILabel>().text);
				Assert.True(UICamera.Tap(CityBuildingInfoJobTests.Child(warning, "BTN_button")));
				PlayerLoop.Frame();
				Assert.Null(UnityEngine.Object.FindObjectOfType<SingleButtonPopup>());
			});
		}

		[Fact]
		public void LordsLevelUpButtonCollectsItsRewardAndCloses()
		{
			BootTests.InTheCity(server, () =>
			{
				Hashtable hero = new Hashtable { { "uid", PlayerData.inst.uid }, { "level", 3 } };
				// Sets the player's hero row to level 3 through DBManager's set block. The server
				// time is cast to long before multiplying by 1000, so the millisecond value is
				// computed in 64 bits.
				DB.DBManager.inst.ReciveDatas(new Hashtable { { "set", new Hashtable { { "user_hero", new ArrayList { hero } } } } }, (long)NetServerTime.inst.ServerTimestamp * 1000);
				CitadelSystem.inst.OpenLordLevelUpPopUp();
				// A SignPopup is on top first, and it must be closed before the level-up popup can
				// be found on the next frame.
				Assert.True(UICamera.Tap(UnityEngine.Object.FindObjectOfType<SignPopup>().transform.Find("CloseButton").gameObject));
				PlayerLoop.Frame();
				LordLevelUp popup = UnityEngine.Object.FindObjectOfType<LordLevelUp>();
				Assert.Equal("LEVEL 3", CityBuildingInfoJobTests.Child(popup, "level").GetComponent<UILabel>().text);

				// The reward is checked before any frame passes, so the items are handed over
				// inside the tap itself.
				Assert.True(UICamera.Tap(CityBuildingInfoJobTests.Child(popup, "closeButton")));
				// The level's reward, a 5-minute speed-up, is handed to the collect animation.
				Assert.Equal(ConfigManager.inst.DB_Items.GetItem(10006).ImagePath, RewardsCollectionAnimator.Instance.items.Single().icon);
				PlayerLoop.Frame();
				Assert.Null(UnityEngine.Object.FindObjectOfType<LordLevelUp>());
			});
		}

		[Fact]
		public void AnUrbanPlotBuildsTheForgeUniversityHallOfWarAndWishingWell()
		{
			BootTests.InTheCity(server, () =>
			{
				UI.UIManager.inst.CloseAllPopup(null);
				// Each kind is a building type name, and it must come back unchanged as the
				// request's type.
				foreach (string kind in new[] { "forge", "university", "war_rally", "wish_well" })
				{
					// Each pass starts again from the same plot's menu, and the request must carry
					// that plot's slot, 15.
					ConstructionSelectDlg menu = CityBuildingInfoJobTests.TapFor<ConstructionSelectDlg>(CitadelSystem.inst.MapRoot.transform.Find("Plot15").gameObject);
					BuildingConstruction dlg = CityBuildingInfoJobTests.TapFor<BuildingConstruction>(CityBuildingInfoJobTests.Child(menu.grid, kind));
					Hashtable sent = CityJobTests.Sent("City:addObject", () => Assert.True(UICamera.Tap(dlg.mBuildBtn.gameObject)));
					Assert.Equal(kind, sent["type"].ToString());
					Assert.Equal("15", sent["slot_id"].ToString());
					PlayerLoop.Frame();
					// No exception's "Fatal Error" box.
					Assert.Null(UnityEngine.Object.FindObjectOfType<CommonBlocker>());
				}
			});
		}

		[Fact]
		public void InstantTrainingAndInstantTrapsCollectWhatTheServerPutInTheBuilding()
		{
			BootTests.InTheCity(server, () =>
			{
				UI.UIManager.inst.CloseAllPopup(null);
				// Opens building 6's touch circle and taps its train button.
				CityJobTests.TapCircle(6, "id_train");
				TrainTroopDlg dlg = UnityEngine.Object.FindObjectOfType<TrainTroopDlg>();
				// Runs the loop for a tenth of a second so the dialog finishes opening before the
				// count is typed.
				PlayerLoop.Run(0.1f);
				dlg.trainNumInput.value = "3";
				Hashtable sent = CityJobTests.Sent("City:collectTroop", () => Assert.True(UICamera.Tap(dlg.instantBtn.gameObject)));
				Assert.Equal("6", sent["building_id"].ToString());
				// The toast's text is filled only once the collect reply arrives, so the test
				// waits for it to become non-empty.
				BootTests.Until(() => UI.UIManager.inst.toast.label.text != "");
				// The count typed in, 3, is the count the toast reports.
				Assert.Equal("3 Infantry II joined your army", UI.UIManager.inst.toast.label.text);

				// Closes the training dialog and steps a frame before building 14's circle is
				// tapped.
				UI.UIManager.inst.CloseDlg();
				PlayerLoop.Frame();
				CityJobTests.TapCircle(14, "id_build");
				dlg = UnityEngine.Object.FindObjectOfType<TrainTroopDlg>();
				PlayerLoop.Run(0.1f);
				dlg.trainNumInput.value = "9";
				sent = CityJobTests.Sent("City:collectTroop", () => Assert.True(UICamera.Tap(dlg.instantBtn.gameObject)));
				Assert.Equal("14", sent["building_id"].ToString());
			});
		}
	}

	// The busy city's boost: using a boost item, from the store or the boost menu, while a boost of its kind runs asks
	// whether to replace it; the marches' armies drawn again on a return to the map.
	[Collection("PlayerLoop")]
	public class BusyCityBoostAndMarchJobTests : IClassFixture<AllianceSeedFixture>
	{
		/// <summary>
		/// The field has the base type while the constructor takes AllianceSeedFixture, so that
		/// fixture derives from GameServerFixture.
		/// </summary>
		readonly GameServerFixture server;

		public BusyCityBoostAndMarchJobTests(AllianceSeedFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void UsingABoostFromTheStoreOrTheBoostMenuWhileOneOfItsKindRunsAsksToReplaceItFirst()
		{
			BootTests.InTheCity(server, () =>
			{
				UI.UIManager.inst.CloseAllPopup(null);
				ItemStore store = ItemJobTests.Tapped<ItemStore>(UI.UIManager.inst.publicHUD.mInventoryBtn.gameObject);
				// Tapping the second renderer of the second group selects that item, and the row
				// then shows its name.
				ItemGroupRenderer row = store.itemStoreDlg.table.GetComponentsInChildren<ItemGroupRenderer>()[1];
				Assert.True(UICamera.Tap(row.itemRenderers[1].gameObject));
				Assert.Equal("4-Hour Anti-Scout", row.itemName.text);
				// With a boost of this kind already running in the seed, using the item asks first
				// instead of sending.
				DoubleButtonPopup ask = ItemJobTests.Tapped<DoubleButtonPopup>(row.useBt.gameObject);
				Assert.Equal("A boost of this kind is running. Replace it with the new one?", CityBuildingInfoJobTests.Child(ask, "LB_description").GetComponent<UILabel>().text);
				// The right button confirms the replacement, and only then is useConsumableItem
				// sent.
				Hashtable sent = ItemJobTests.Sent("Item:useConsumableItem", CityBuildingInfoJobTests.Child(ask, "BTN_rightButton"));
				Assert.Equal("10402", sent["item_id"].ToString());

				// The boost menu's use asks the same.
				UI.UIManager.inst.CloseAllPopup(null);
				// Tapping the stronghold opens its touch circle, whose id_city_buff button leads
				// to the boost menu.
				Assert.True(UICamera.Tap(CitadelSystem.inst.MStronghold.gameObject));
				BoostMenuDlg menu = ItemJobTests.Tapped<BoostMenuDlg>(CityTouchCircle.Instance.transform.Find("id_city_buff").gameObject);
				BoostsItemsDlg items = ItemJobTests.Tapped<BoostsItemsDlg>(menu.container.GetComponentsInChildren<BoostMenuItem>()[3].gameObject);
				// Single requires that the category holds exactly one usable item.
				ShortCutItemRenderer item = items.grid.GetComponentsInChildren<ShortCutItemRenderer>().Single();
				Assert.Equal("4-Hour Anti-Scout", item.itemName.text);
				ask = ItemJobTests.Tapped<DoubleButtonPopup>(item.useBtn.gameObject);
				Assert.Equal("A boost of this kind is running. Replace it with the new one?", CityBuildingInfoJobTests.Child(ask, "LB_description").GetComponent<UILabel>().text);
				sent = ItemJobTests.Sent("Item:useConsumableItem", CityBuildingInfoJobTests.Child(ask, "BTN_rightButton"));
				Assert.Equal("10402", sent["item_id"].ToString());
			});
		}

		[Fact]
		public void BackOnTheMapTheMarchesArmiesAreDrawnAgainFromTheirTroopModels()
		{
			BootTests.InTheCity(server, () =>
			{
				PublicHUD hud = UI.UIManager.inst.publicHUD;
				Assert.True(UICamera.Tap(hud.mKingdomBtn));
				// Waits both for the mode change and for the cloud transition to hide, so the next
				// tap is not swallowed by it.
				BootTests.Until(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode && !UI.UIManager.inst.cloud.gameObject.activeSelf);
				Assert.True(UICamera.Tap(hud.CityBtn.gameObject));
				// In the city the cloud is checked through HadCloud rather than through its object
				// being active.
				BootTests.Until(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.CityMode && !UI.UIManager.inst.cloud.HadCloud);
				// The second visit to the map is the one checked, where the marches' armies must
				// be drawn again.
				Assert.True(UICamera.Tap(hud.mKingdomBtn));
				BootTests.Until(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode && !UI.UIManager.inst.cloud.gameObject.activeSelf);
				// Half a second of frames lets the army views be built before they are counted.
				PlayerLoop.Run(0.5f);
				Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<ArmyUnitView>());
				// No exception's "Fatal Error" box.
				Assert.Null(UnityEngine.Object.FindObjectOfType<CommonBlocker>());
			});
		}
	}

	// The young player's city (seed hero): the beginner's shield asks before the stronghold's level 6; the build
	// queue's icon finishes a build within the free speed-up time.
	[Collection("PlayerLoop")]
	public class ShieldedCityJobTests : IClassFixture<HeroSeedFixture>
	{
		/// <summary>
		/// As in the class above, HeroSeedFixture is assignable to the base fixture type.
		/// </summary>
		readonly GameServerFixture server;

		public ShieldedCityJobTests(HeroSeedFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void UnderTheBeginnersShieldTheStrongholdsLevel6AsksFirstNoKeepsItAndYesGoesOn()
		{
			BootTests.InTheCity(server, () =>
			{
				UI.UIManager.inst.CloseAllPopup(null);
				// Building 1 is the stronghold, and its upgrade here targets level 6, as checked
				// below.
				CityJobTests.TapCircle(1, "id_upgrade");
				DoubleButtonPopup ask = UnityEngine.Object.FindObjectOfType<DoubleButtonPopup>();
				Assert.Equal("BEGINNER'S SHIELD", CityBuildingInfoJobTests.Child(ask, "LB_title").GetComponent<UILabel>().text);
				// The left button closes the question and opens no construction dialog.
				Assert.True(UICamera.Tap(CityBuildingInfoJobTests.Child(ask, "BTN_leftButton")));
				PlayerLoop.Frame();
				Assert.Null(UnityEngine.Object.FindObjectOfType<DoubleButtonPopup>());

				CityJobTests.TapCircle(1, "id_upgrade");
				ask = UnityEngine.Object.FindObjectOfType<DoubleButtonPopup>();
				// The right button goes on to the usual construction dialog.
				BuildingConstruction dlg = CityBuildingInfoJobTests.TapFor<BuildingConstruction>(CityBuildingInfoJobTests.Child(ask, "BTN_rightButton"));
				Assert.Equal("6", dlg.mTargetLevel.text);
				Hashtable sent = CityJobTests.Sent("City:upgradeObject", () => Assert.True(UICamera.Tap(dlg.mBuildBtn.gameObject)));
				Assert.Equal("1", sent["building_id"].ToString());
			});
		}

		[Fact]
		public void TheBuildQueuesFreeIconFinishesABuildWithinTheFreeSpeedUpTime()
		{
			BootTests.InTheCity(server, () =>
			{
				// The build queue's extra icon reads FREE when the running build is within the
				// free speed-up time.
				BuildQueueIcon icon = UI.UIManager.inst.publicHUD.buildQueueUI.addition;
				Assert.Equal("FREE", icon.content.text);
				Hashtable sent = CityJobTests.Sent("City:freeSpeedup", () => Assert.True(UICamera.Tap(icon.gameObject)));
				// The request names the seeded build job to finish.
				Assert.Equal("9503", sent["job_id"].ToString());
			});
		}
	}
}
