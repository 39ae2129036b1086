using System.Collections;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The alliance's fortress (jobs 67, 68): its founder places a new alliance's fortress on empty land.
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
				MessageHub.inst.GetPortByAction("Alliance:createAlliance").SendRequest(Utils.Hash("name", "Dawn Riders"), (ret, data) => founded = true, true);
				BootTests.Until(() => founded && PlayerData.inst.allianceData != null);
				// A tap closes the open circle, the next opens it again.
				PVPSystem.inst.Map.ShowCircleAt(new Coordinate(1, 130, 250));
				PVPSystem.inst.Map.ShowCircleAt(new Coordinate(1, 130, 250));
				PlayerLoop.Run(0.5f);
				Assert.True(UICamera.Tap(KingdomTouchCircle.Instance.transform.Find("id_uppercase_place").gameObject));
				AllianceCityDlg city = AllianceTests.Opened<AllianceCityDlg>();
				BootTests.Until(() => city.grid.GetComponentInChildren<AllianceBuildingItem>() != null);
				AllianceBuildingItem row = city.grid.GetComponentInChildren<AllianceBuildingItem>();
				Assert.Equal("Not placed", row.stateLabel.text);
				Assert.True(UICamera.Tap(row.button.gameObject));
				TeleportHighlight highlight = AllianceTests.Opened<TeleportHighlight>();
				PlayerLoop.Frame();
				Assert.NotNull(highlight.CityRoot.GetComponentInChildren<AllianceFortressController>());
				Assert.True(UICamera.Tap(highlight.PlaceFortress.gameObject));
				MessageBoxWith1Button confirm = AllianceTests.Opened<MessageBoxWith1Button>();
				Hashtable sent = CityJobTests.Sent("Map:placeAllianceFortress", () => confirm.OnOkayPressed());
				Assert.Equal("130", sent["x"].ToString());
				Assert.Equal("250", sent["y"].ToString());
			});
		}
	}
}
