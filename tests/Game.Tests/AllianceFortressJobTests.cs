/*
 * Checks the alliance fortress actions on the kingdom map: a new alliance's founder placing its
 * fortress, and, under the alliance seed, garrisoning, sending troops home, durability growth
 * during construction and demolishing an enemy fortress. Each action is reached through the touch
 * circle on a tile, and the tests follow the dialogs it opens by tapping their buttons. They then
 * compare the request that CityJobTests.Sent captures with the tile's coordinates or ids.
 * AtTheFortressCircle holds the shared path: city, kingdom button, wait for PVP mode and for the
 * cloud to lift, move to the tile, wait until the map data marks it as a fortress, then open its
 * circle and pass on its buttons' names in child order.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The alliance's fortress: its founder places a new alliance's fortress on empty land.
	[Collection("PlayerLoop")]
	public class AllianceFortressJobTests : IClassFixture<GameServerFixture>
	{
		readonly GameServerFixture server;

		public AllianceFortressJobTests(GameServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void FounderPlacesTheNewAlliancesFortressOnTheEmptyTile()
		{
			MarchJobTests.AtTheBookmarkCircle(server, 3, () =>
			{
				// In no alliance the empty tile offers no place (MarchJobTests); a new alliance's founder is offered it.
				bool founded = false;
				// The alliance is created by sending the request through MessageHub directly, not
				// through the UI; the callback only records that an answer came.
				MessageHub.inst.GetPortByAction("Alliance:createAlliance").SendRequest(Utils.Hash("name", "Dawn Riders"), (ret, data) => founded = true, true);
				// The test waits for allianceData as well as for the answer, so the circle opened
				// next is shown to an alliance member.
				BootTests.Until(() => founded && PlayerData.inst.allianceData != null);
				// A tap closes the open circle, the next opens it again.
				PVPSystem.inst.Map.ShowCircleAt(new Coordinate(1, 130, 250));
				PVPSystem.inst.Map.ShowCircleAt(new Coordinate(1, 130, 250));
				// Half a second of frames lets the circle's buttons appear and their labels fill
				// before they are read.
				PlayerLoop.Run(0.5f);
				Assert.Equal("Invite to Teleport", AllianceTests.Label(KingdomTouchCircle.Instance, "id_invite_teleport"));
				Assert.True(UICamera.Tap(KingdomTouchCircle.Instance.transform.Find("id_uppercase_place").gameObject));
				AllianceCityDlg city = AllianceTests.Opened<AllianceCityDlg>();
				// The building list fills after the dialog opens, so the first item is read only
				// once it exists.
				BootTests.Until(() => city.grid.GetComponentInChildren<AllianceBuildingItem>() != null);
				AllianceBuildingItem row = city.grid.GetComponentInChildren<AllianceBuildingItem>();
				Assert.Equal("Not placed", row.stateLabel.text);
				Assert.True(UICamera.Tap(row.button.gameObject));
				TeleportHighlight highlight = AllianceTests.Opened<TeleportHighlight>();
				// One frame lets the highlight build the fortress preview under its CityRoot.
				PlayerLoop.Frame();
				Assert.NotNull(highlight.CityRoot.GetComponentInChildren<AllianceFortressController>());
				Assert.Equal("PLACE", AllianceTests.Label(highlight, "PlaceFortress"));
				Assert.Equal("CANCEL", AllianceTests.Label(highlight, "cancelBtn"));
				Assert.True(UICamera.Tap(highlight.PlaceFortress.gameObject));
				MessageBoxWith1Button confirm = AllianceTests.Opened<MessageBoxWith1Button>();
				// The coordinates are compared as text and must match the tile the circle was
				// opened on.
				Hashtable sent = CityJobTests.Sent("Map:placeAllianceFortress", () => Assert.True(UICamera.Tap(confirm.okay.gameObject)));
				Assert.Equal("130", sent["x"].ToString());
				Assert.Equal("250", sent["y"].ToString());
			});
		}
	}

	// The fortresses on the kingdom map (the alliance seed: Iron Wolves' Wolf Den, Stone Bears' Bear Cave).
	[Collection("PlayerLoop")]
	public class AllianceFortressSeedJobTests : IClassFixture<AllianceSeedFixture>
	{
		readonly AllianceSeedFixture server;

		public AllianceFortressSeedJobTests(AllianceSeedFixture server)
		{
			this.server = server;
		}

		/// <summary>Opens the circle of the fortress tile at x, y on the kingdom map.</summary>
		void AtTheFortressCircle(int x, int y, Action<string[]> check)
		{
			BootTests.InTheCity(server, () =>
			{
				Assert.True(UICamera.Tap(UI.UIManager.inst.publicHUD.mKingdomBtn));
				BootTests.Until(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode && !UI.UIManager.inst.cloud.gameObject.activeSelf);
				// Kingdom 1 at the given x and y; the same tile is used to move the map, to check
				// the map data and to open the circle.
				Coordinate tile = new Coordinate(1, x, y);
				PVPSystem.inst.Map.GotoLocation(tile, false);
				// Tiles load as the map moves, so waiting until this one reads as AllianceFortress
				// keeps the circle from being opened on a tile whose data has not arrived.
				BootTests.Until(() => PVPMapData.Instance.GetReferenceAt(tile) != null && PVPMapData.Instance.GetReferenceAt(tile).TileType == TileType.AllianceFortress);
				PVPSystem.inst.Map.ShowCircleAt(tile);
				PlayerLoop.Run(0.5f);
				// Names are taken in hierarchy order, so the tests can assert the exact set and
				// order of the buttons.
				check(KingdomTouchCircle.Instance.GetComponentsInChildren<KingdomTouchCircleBtn>().Select(b => b.name).ToArray());
			});
		}

		[Fact]
		public void OwnFortressIsGarrisonedThroughTheMarchDialog()
		{
			AtTheFortressCircle(126, 246, buttons =>
			{
				// Complete, at full durability and held by no one else: the alliance garrisons it.
				Assert.Equal(new[] { "id_view_details", "id_view_features", "id_garrison" }, buttons);
				Assert.True(UICamera.Tap(KingdomTouchCircle.Instance.transform.Find("id_garrison").gameObject));
				MarchAllocDlg march = AllianceTests.Opened<MarchAllocDlg>();
				// A frame lets the march dialog set itself up before OnMarchButtonClick is called
				// directly instead of through a tap.
				PlayerLoop.Frame();
				// The march must carry the type fortress_reinforce and the fortress tile's
				// coordinates.
				Hashtable sent = CityJobTests.Sent("PVP:startMarch", () => march.OnMarchButtonClick());
				Assert.Equal("fortress_reinforce", sent["type"].ToString());
				Assert.Equal("126", sent["x"].ToString());
				Assert.Equal("246", sent["y"].ToString());
			});
		}

		[Fact]
		public void GarrisonedMembersTroopsAreSentHomeFromTheDetails()
		{
			AtTheFortressCircle(126, 246, buttons =>
			{
				Assert.True(UICamera.Tap(KingdomTouchCircle.Instance.transform.Find("id_view_details").gameObject));
				AllianceFortressDetailDlg details = AllianceTests.Opened<AllianceFortressDetailDlg>();
				// Brenna's garrison holds the first place; the leader may send it home.
				BootTests.Until(() => details.GetComponentInChildren<AllianceFortressJoinedSlotItem>() != null);
				AllianceFortressJoinedSlotItem brenna = details.GetComponentInChildren<AllianceFortressJoinedSlotItem>();
				Assert.Equal("Brenna", brenna.playerName.text);
				Assert.Equal("SEND BACK", brenna.btnsts.text);
				Hashtable sent = CityJobTests.Sent("Alliance:sendFortressTroopsBack", () => Assert.True(UICamera.Tap(brenna.speedUpBt.gameObject)));
				// back_uid names the garrison's owner and fortress_id the seeded fortress, both
				// compared as text.
				Assert.Equal("10011", sent["back_uid"].ToString());
				Assert.Equal("1", sent["fortress_id"].ToString());
			});
		}

		[Fact]
		public void FortressUnderConstructionGainsDurabilityEvenlyFromItsLastUpdateToItsFinish()
		{
			BootTests.InTheCity(server, () =>
			{
				// Wolf Den at 40,000 of 100,000, updated 1,000 s ago and finished in 1,000 s: 30 a second, about 70,000 now.
				int now = NetServerTime.inst.ServerTimestamp;
				// The row goes straight into the local DB with times set from the current server
				// timestamp, so the expected value does not depend on when the test runs.
				Hashtable row = Utils.Hash("fortress_id", 1, "state", "building", "durability", 40000, "durability_time", now - 1000, "finish_time", now + 1000);
				// The timestamp is cast to long before it is multiplied by 1000, because an int
				// timestamp of this size times 1000 overflows int.
				DB.DBManager.inst.ReciveDatas(Utils.Hash("set", Utils.Hash("alliance_fortress", new ArrayList { row })), (long)now * 1000);
				// The window of ±1,000 around 70,000 leaves room for about 33 seconds of clock
				// drift at 30 a second.
				Assert.InRange(AllianceBuildUtils.CalcCurrentFortressDurability(1), 69000, 71000);
			});
		}

		[Fact]
		public void EnemyFortressWithoutTroopsIsDemolished()
		{
			AtTheFortressCircle(136, 250, buttons =>
			{
				// With no troops in it, the enemy fortress offers demolishing, and the request
				// names the tile.
				Assert.Equal(new[] { "id_view_details", "id_scout", "id_rally", "id_demolish" }, buttons);
				Hashtable sent = CityJobTests.Sent("Map:takeBackAllianceFortress", () => Assert.True(UICamera.Tap(KingdomTouchCircle.Instance.transform.Find("id_demolish").gameObject)));
				Assert.Equal("136", sent["x"].ToString());
				Assert.Equal("250", sent["y"].ToString());
			});
		}
	}
}
