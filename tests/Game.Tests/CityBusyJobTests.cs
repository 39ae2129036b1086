/*
 * Runs jobs against the AllianceSeedFixture, whose city, as the assertions show, has a training
 * job 9002, a heal job 9003, an upgrade on building 5, troops waiting to be collected,
 * reinforcements in the embassy and a burning wall. Most steps tap through UICamera.Tap and read
 * the request captured by CityJobTests.Sent. Touch instead feeds real touch phases through Input,
 * one frame each, for the farm collection, whose request goes out as the finger lifts. Popups and
 * children are reached with the CityBuildingInfoJobTests helpers.
 */
using System;
using System.Collections;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The busy city's jobs: speeding up and cancelling the running training and heal, cancelling the upgrade;
	// a second builder when the queue is busy; collecting the trained troops; collecting and boosting a farm;
	// the embassy's reinforcements; the burning walls.
	[Collection("PlayerLoop")]
	public class CityBusyJobTests : IClassFixture<AllianceSeedFixture>
	{
		/// <summary>
		/// Stored as the base GameServerFixture; the constructor takes AllianceSeedFixture, so
		/// xUnit supplies that seed.
		/// </summary>
		readonly GameServerFixture server;

		public CityBusyJobTests(AllianceSeedFixture server)
		{
			this.server = server;
		}

		/// <summary>A finger on the object for a frame, then lifted, as the player's tap feeds it.</summary>
		static void Touch(GameObject go)
		{
			Vector2 position;
			// Hold asserts that finger 0 can reach the object and gives its screen position, which
			// both touch phases then use.
			Assert.True(UICamera.Hold(0, go, out position));
			// A Began frame followed by an Ended frame at the same position, as a real tap
			// arrives.
			Input.Feed(new[] { new UnityEngine.Touch { fingerId = 0, position = position, phase = TouchPhase.Began } }, null);
			PlayerLoop.Frame();
			Input.Feed(new[] { new UnityEngine.Touch { fingerId = 0, position = position, phase = TouchPhase.Ended } }, null);
			PlayerLoop.Frame();
			// The feed is cleared, so later frames see no finger.
			Input.Feed(null, null);
		}

		[Fact]
		public void SpeedingUpAndCancellingTheTrainingSendItsJob()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(6, "id_train");
				TrainTroopDlg dlg = UnityEngine.Object.FindObjectOfType<TrainTroopDlg>();
				PlayerLoop.Run(0.1f);
				// The training's speed-up sends straight away, while the heal's speed-up below
				// first asks through GoldConsumePopup.
				Hashtable gold = CityJobTests.Sent("City:speedUpByGold", () => Assert.True(UICamera.Tap(dlg.timerHUDUIItem.speedUpBt.gameObject)));
				Assert.Equal("9002", gold["job_id"].ToString());
				// The cancel button sits under the dialog's busy panel and opens a confirmation
				// that sends the same job id.
				CancelTrainPopup confirm = CityBuildingInfoJobTests.TapFor<CancelTrainPopup>(CityBuildingInfoJobTests.Child(dlg, "rightBottomBusyGameOject/cancelBtn"));
				Hashtable sent = CityJobTests.Sent("City:cancelTrain", () => Assert.True(UICamera.Tap(CityBuildingInfoJobTests.Child(confirm, "m_OkayButton"))));
				Assert.Equal("9002", sent["job_id"].ToString());
			});
		}

		[Fact]
		public void SpeedingUpAndCancellingTheHealSendItsJob()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(7, "id_heal");
				HospitalHealDlg dlg = UnityEngine.Object.FindObjectOfType<HospitalHealDlg>();
				GoldConsumePopup spend = CityBuildingInfoJobTests.TapFor<GoldConsumePopup>(dlg.actionPanel.busyPanel.timerHUDUIItem.speedUpBt.gameObject);
				Hashtable gold = CityJobTests.Sent("City:speedUpByGold", () => Assert.True(UICamera.Tap(CityBuildingInfoJobTests.Child(spend, "ConfirmButton"))));
				Assert.Equal("9003", gold["job_id"].ToString());
				CancelHealConfirmPopup confirm = CityBuildingInfoJobTests.TapFor<CancelHealConfirmPopup>(CityBuildingInfoJobTests.Child(dlg.actionPanel.busyPanel, "cancelBtn"));
				Assert.Equal("YES", CityBuildingInfoJobTests.Child(confirm, "yesBtn/label").GetComponent<UILabel>().text);
				Hashtable sent = CityJobTests.Sent("City:cancelHealing", () => Assert.True(UICamera.Tap(CityBuildingInfoJobTests.Child(confirm, "yesBtn"))));
				Assert.Equal("9003", sent["job_id"].ToString());
			});
		}

		[Fact]
		public void CancellingTheUpgradeSendsItsBuilding()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(5, "id_info");
				BuildingInfoBaseDlg info = UnityEngine.Object.FindObjectOfType<BuildingInfoBaseDlg>();
				// The same leftBtn that demolishes building 5 in the default seed offers to cancel
				// the build here, where that building is upgrading.
				MessageBoxWithIconAnd2Buttons box = CityBuildingInfoJobTests.TapFor<MessageBoxWithIconAnd2Buttons>(info.leftBtn.gameObject);
				Hashtable sent = CityJobTests.Sent("City:cancelBuild", () => Assert.True(UICamera.Tap(CityBuildingInfoJobTests.Child(box, "yesBtn"))));
				Assert.Equal("5", sent["building_id"].ToString());
			});
		}

		[Fact]
		public void ABusyQueueOffersASecondBuilderForTheTimeTheBuildNeeds()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(2, "id_upgrade");
				BuildingConstruction dlg = UnityEngine.Object.FindObjectOfType<BuildingConstruction>();
				BuildQueuePopup offer = CityBuildingInfoJobTests.TapFor<BuildQueuePopup>(dlg.mBuildBtn.gameObject);
				// The offer shows the time the new build needs, 40 seconds, and its price of 250
				// gold.
				Assert.Equal("00:00:40", offer.needTime.text);
				Assert.Equal("250", offer.goldCostLabel.text);
				// Buying sends one of shop row 4004 through the buy-and-use path.
				Hashtable sent = CityJobTests.Sent("Item:buyAndUseConsumableGoods", () => Assert.True(UICamera.Tap(CityBuildingInfoJobTests.Child(offer, "buyBtn"))));
				Assert.Equal("1", sent["amount"].ToString());
				Assert.Equal("4004", sent["shop_id"].ToString());
			});
		}

		[Fact]
		public void CollectingTheTrainedTroopsToastsTheirCount()
		{
			BootTests.InTheCity(server, () =>
			{
				BuildingController barracks = CitadelSystem.inst.GetBuildControllerFromBuildingItem(CityManager.inst.GetBuildingFromID(6));
				GameObject collect = barracks.GetComponentInChildren<CollectionUI>().transform.Find("button").gameObject;
				Hashtable sent = CityJobTests.Sent("City:collectTroop", () => Assert.True(UICamera.Tap(collect)));
				Assert.Equal("6", sent["building_id"].ToString());
				// Waits until the toast has any text, since the collection's reply arrives a few
				// frames after the request.
				BootTests.Until(() => UI.UIManager.inst.toast.label.text != "");
				Assert.Equal("30 Infantry II joined your army", UI.UIManager.inst.toast.label.text);
			});
		}

		[Fact]
		public void CollectingAFarmSendsItAsTheFingerLifts()
		{
			BootTests.InTheCity(server, () =>
			{
				BuildingController farm = CitadelSystem.inst.GetBuildControllerFromBuildingItem(CityManager.inst.GetBuildingFromID(2));
				GameObject collect = farm.GetComponentInChildren<CollectionUI>().transform.Find("button").gameObject;
				// Touch is used instead of Tap here because the collect button reacts to the
				// finger lifting.
				Hashtable sent = CityJobTests.Sent("City:collectResource", () => Touch(collect));
				// building_ids is a list, so one request can name several buildings; here the
				// first is farm 2.
				Assert.Equal("2", ((IList)sent["building_ids"])[0].ToString());
			});
		}

		[Fact]
		public void BoostingAFarmAsksForTheGoldThenSendsIt()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(2, "Boost");
				GoldConsumePopup confirm = UnityEngine.Object.FindObjectOfType<GoldConsumePopup>();
				// Boosting asks for the gold first; only the confirm button sends the boost
				// request.
				Assert.StartsWith("Spend 10 gold to boost your ", CityBuildingInfoJobTests.Child(confirm, "LB_description").GetComponent<UILabel>().text);
				Hashtable sent = CityJobTests.Sent("City:boostResourceBuilding", () => Assert.True(UICamera.Tap(CityBuildingInfoJobTests.Child(confirm, "ConfirmButton"))));
				Assert.Equal("2", sent["building_id"].ToString());
			});
		}

		[Fact]
		public void EmbassyListsTheReinforcementsAndSendsTheirOwnersTroopsHome()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(15, "id_reinforce");
				EmbassyDlg dlg = UnityEngine.Object.FindObjectOfType<EmbassyDlg>();
				Transform march = dlg.grid.transform.Find("marchTemplate(Clone)");
				Assert.Equal("Brenna", march.Find("ownerLabel").GetComponent<UILabel>().text);
				Assert.Equal("250", march.Find("countLabel").GetComponent<UILabel>().text);
				// The grid holds two slot details, and the first march's owner and troop count
				// appear on its row.
				Assert.Equal(2, dlg.grid.GetComponentsInChildren<EmbassySlotBarDetail>().Length);

				DoubleButtonPopup confirm = CityBuildingInfoJobTests.TapFor<DoubleButtonPopup>(march.Find("sendBackBtn").gameObject);
				Assert.Equal("CONFIRM", CityBuildingInfoJobTests.Child(confirm, "LB_rightButtonText").GetComponent<UILabel>().text);
				Hashtable sent = CityJobTests.Sent("City:sendEmbassyTroopsBack", () => Assert.True(UICamera.Tap(CityBuildingInfoJobTests.Child(confirm, "BTN_rightButton"))));
				// back_uid is the uid of the owner whose troops are sent home.
				Assert.Equal("10011", sent["back_uid"].ToString());
			});
		}

		[Fact]
		public void TheBurningWallsCanBePutOut()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(10, "id_wall_defense");
				WallDefense dlg = UnityEngine.Object.FindObjectOfType<WallDefense>();
				// The extinguish button is enabled while the wall is burning, and the request
				// names the city.
				Assert.True(dlg.m_Extinguish.isEnabled);
				Hashtable sent = CityJobTests.Sent("City:outfire", () => Assert.True(UICamera.Tap(dlg.m_Extinguish.gameObject)));
				Assert.Equal("20001", sent["city_id"].ToString());
			});
		}
	}
}
