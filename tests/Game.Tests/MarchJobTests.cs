/*
 * Checks the kingdom map's touch circles and the dialogs they open against the plain game server
 * fixture, reaching each tile mainly through a bookmark row's go-to button. AtTheBookmarkCircle
 * enters the city, switches to the map, waits for the player's city tile, then opens the bookmark
 * popup on one category tab and taps the first row's go-to. The tests then tap circle buttons and
 * compare labels, button order and the requests CityJobTests.Sent captures. A few tests skip the
 * bookmark and call ShowCircleAt on a known tile after waiting for its type.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// On the kingdom map: the bookmark row's go-to button opens the touch circle of its empty tile
	// (the block's terrain ships in data/TextAsset/Kingdom); the circle's encamp button opens the march
	// dialog with the seed city's troops, whose march is sent and answered by the echo.
	[Collection("PlayerLoop")]
	public class MarchJobTests : IClassFixture<GameServerFixture>
	{
		/// <summary>
		/// Built once by xUnit for this class and passed to every test through the helper.
		/// </summary>
		readonly GameServerFixture server;

		public MarchJobTests(GameServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// Uses tab 3, the landmark tab, whose first bookmark is the empty tile at 130,250.
		/// </summary>
		void AtTheBookmarkCircle(Action check)
		{
			AtTheBookmarkCircle(server, 3, check);
		}

		/// <summary>Opens the circle of the first bookmark of that tab (0 all, 1 alliance, 2 enemy, 3 landmark).</summary>
		internal static void AtTheBookmarkCircle(GameServerFixture server, int tab, Action check)
		{
			BootTests.InTheCity(server, () =>
			{
				PublicHUD hud = UI.UIManager.inst.publicHUD;
				Assert.True(UICamera.Tap(hud.mKingdomBtn));
				BootTests.Until(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode && !UI.UIManager.inst.cloud.gameObject.activeSelf);
				// The blocks around the city (the bookmarks' among them) have come in with the player's city.
				Coordinate city = PlayerData.inst.playerCityData.cityLocation;
				// Waiting for the city tile to turn City shows the surrounding blocks have arrived
				// before the bookmark is used.
				BootTests.Until(() => PVPMapData.Instance.GetReferenceAt(city) != null && PVPMapData.Instance.GetReferenceAt(city).TileType == TileType.City);
				PlayerLoop.Run(0.5f);
				Assert.True(UICamera.Tap(hud.partKingdom.transform.Find("BookmarkBtn").gameObject));
				PlayerLoop.Frame();
				BookmarkPopup popup = UnityEngine.Object.FindObjectOfType<BookmarkPopup>();
				Assert.True(UICamera.Tap(popup.m_Categories[tab].gameObject));
				// Only the first row's go-to is tapped, so the tab's first bookmark decides which
				// tile the circle opens on.
				Assert.True(UICamera.Tap(popup.m_Grid.GetComponentInChildren<BookmarkItemRenderer>().transform.Find("gotoBtn").gameObject));
				PlayerLoop.Run(0.5f);
				check();
			});
		}

		[Fact]
		public void BookmarkGotoOpensTheEmptyTilesCircleWithTeleportAndEncamp()
		{
			AtTheBookmarkCircle(() =>
			{
				KingdomTouchCircle circle = KingdomTouchCircle.Instance;
				Assert.True(circle.gameObject.activeInHierarchy);
				Assert.Equal("X:130,Y:250", circle.lblCoord.text);
				Assert.Equal(TileType.Terrain, circle.Para.tData.TileType);
				string[] buttons = circle.GetComponentsInChildren<KingdomTouchCircleBtn>().Select(b => b.name).ToArray();
				// An empty tile offers only teleport and encamp, in that order.
				Assert.Equal(new[] { "id_teleport", "id_encamp" }, buttons);
			});
		}

		[Fact]
		public void EncampFillsTheMarchWithTheCitysTroopsAndTheEchoClosesTheDialog()
		{
			AtTheBookmarkCircle(() =>
			{
				Assert.True(UICamera.Tap(KingdomTouchCircle.Instance.transform.Find("id_encamp").gameObject));
				PlayerLoop.Frame();
				MarchAllocDlg_Dragon dlg = UnityEngine.Object.FindObjectOfType<MarchAllocDlg_Dragon>();
				// Quick fill takes every troop up to the march capacity.
				Assert.Equal("60/60", dlg.transform.Find("troopsCount").GetComponent<UILabel>().text);
				// Opening the march dialog closes the touch circle.
				Assert.False(KingdomTouchCircle.Instance.gameObject.activeInHierarchy);

				Assert.True(UICamera.Tap(dlg.transform.Find("BT_March").gameObject));
				// !dlg is true once Unity has destroyed the dialog, so the wait accepts
				// destruction as well as deactivation.
				BootTests.Until(() => !dlg || !dlg.gameObject.activeInHierarchy);
				// The echo carries no march: the dialog closes and no march is known.
				Assert.False(dlg && dlg.gameObject.activeInHierarchy);
				// The echo adds no march, so no owner is recorded.
				Assert.Empty(DB.DBManager.inst.DB_March.marchOwner);
			});
		}
			[Fact]
		public void MinusAndPlusMoveOneTroopOfTheirKind()
		{
			AtTheBookmarkCircle(() =>
			{
				Assert.True(UICamera.Tap(KingdomTouchCircle.Instance.transform.Find("id_encamp").gameObject));
				PlayerLoop.Frame();
				MarchAllocDlg_Dragon dlg = UnityEngine.Object.FindObjectOfType<MarchAllocDlg_Dragon>();
				// The infantry row is found by its name under the troop table.
				Transform infantry = dlg.transform.Find("troopTable/0_1_class_infantry");
				Assert.True(UICamera.Tap(infantry.Find("BT_decrease").gameObject));
				Assert.True(UICamera.Tap(infantry.Find("BT_decrease").gameObject));
				// Two taps down and one up move infantry by -1 in all: the quick fill's 50 becomes
				// 49 and the total 60 becomes 59.
				Assert.True(UICamera.Tap(infantry.Find("BT_increase").gameObject));
				PlayerLoop.Run(0.5f);
				// A tap moves one troop and the release stops the bar there.
				Assert.Equal("49", infantry.GetComponent<TroopSlider>().LB_troopCurrentCount.text);
				Assert.Equal("Infantry I / Troop", infantry.GetComponent<TroopSlider>().LB_troopName.text);
				Assert.Equal("59/60", dlg.transform.Find("troopsCount").GetComponent<UILabel>().text);
			});
		}

		[Fact]
		public void EnemyCityCircleOffersScoutWhichSendsItsPlace()
		{
			AtTheBookmarkCircle(server, 2, () =>
			{
				string[] buttons = KingdomTouchCircle.Instance.GetComponentsInChildren<KingdomTouchCircleBtn>().Select(b => b.name).ToArray();
				// Only the first two buttons and the last are fixed; what lies between is not
				// checked.
				Assert.Equal(new[] { "kingdom_city_player_profile", "id_scout" }, buttons.Take(2));
				Assert.Equal("id_attack", buttons.Last());
				Assert.True(UICamera.Tap(KingdomTouchCircle.Instance.transform.Find("id_scout").gameObject));
				PlayerLoop.Frame();
				ScoutConfirmDlg dlg = UnityEngine.Object.FindObjectOfType<ScoutConfirmDlg>();
				// The title names the city's owner, taken from the bookmarked enemy tile.
				Assert.Equal("Bertram's city", dlg.transform.Find("title").GetComponent<UILabel>().text);
				Hashtable sent = CityJobTests.Sent("PVP:startScout", () => Assert.True(UICamera.Tap(dlg.transform.Find("scoutBtn").gameObject)));
				// Values are compared through ToString, so a number or a string sent for x passes
				// alike.
				Assert.Equal("126", sent["x"].ToString());
				Assert.Equal("246", sent["y"].ToString());
			});
		}

		[Fact]
		public void CircleEditButtonSavesTheTypedNameAndKind()
		{
			AtTheBookmarkCircle(() =>
			{
				Assert.True(UICamera.Tap(KingdomTouchCircle.Instance.editButton));
				PlayerLoop.Frame();
				BookmarkUpdatePopup popup = UnityEngine.Object.FindObjectOfType<BookmarkUpdatePopup>();
				popup.m_Input.value = "Copper Hills";
				// Toggle 1 is ENEMY, sent as type "2", the same numbering as the bookmark popup's
				// tabs.
				Assert.True(UICamera.Tap(popup.m_Toggles[1].gameObject));
				Hashtable sent = CityJobTests.Sent("Player:modifyBookmark", () => Assert.True(UICamera.Tap(popup.transform.Find("updateBtn").gameObject)));
				Assert.Equal("Copper Hills", sent["name"]);
				Assert.Equal("2", sent["type"].ToString());
			});
		}

		[Fact]
		public void RallyOutsideAnAllianceIsRefusedWithItsWarning()
		{
			AtTheBookmarkCircle(server, 2, () =>
			{
				Assert.True(UICamera.Tap(KingdomTouchCircle.Instance.transform.Find("id_rally").gameObject));
				// The toast is read only after its label has turned non-empty.
				BootTests.Until(() => UI.UIManager.inst.toast.label.text != "");
				Assert.Equal("Join an alliance first.", UI.UIManager.inst.toast.label.text);
			});
		}
			[Fact]
		public void CitysOwnTileCircleOffersProfileBoostsEnterAndABookmarkAddedIsListedAndADeleteAsksYesOrNo()
		{
			BootTests.InTheCity(server, () =>
			{
				Assert.True(UICamera.Tap(UI.UIManager.inst.publicHUD.mKingdomBtn));
				BootTests.Until(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode && !UI.UIManager.inst.cloud.gameObject.activeSelf);
				// The player's city tile in this fixture's seed.
				Coordinate city = new Coordinate(1, 120, 240);
				BootTests.Until(() => PVPMapData.Instance.GetReferenceAt(city) != null && PVPMapData.Instance.GetReferenceAt(city).TileType == TileType.City);
				// The tile a touch picks (PVPMap.TapInNormalMode).
				PVPSystem.inst.Map.ShowCircleAt(city);
				PlayerLoop.Run(0.5f);
				KingdomTouchCircle circle = KingdomTouchCircle.Instance;
				Assert.Equal("X:120,Y:240", circle.lblCoord.text);
				// The player's own city offers profile, city boosts and entering the city, in that
				// order.
				Assert.Equal(new[] { "id_profile", "id_city_buff", "id_enter_city" }, circle.GetComponentsInChildren<KingdomTouchCircleBtn>().Select(b => b.name).ToArray());
				// No bookmark there: the add button shows.
				Assert.True(circle.addButton.activeInHierarchy);

				Assert.True(UICamera.Tap(KingdomTouchCircle.Instance.addButton));
				PlayerLoop.Frame();
				BookmarkCreatePopup create = UnityEngine.Object.FindObjectOfType<BookmarkCreatePopup>();
				Assert.Equal(new[] { "ALLIANCE", "ENEMY", "LANDMARK" }, create.m_Toggles.Select(t => t.GetComponentInChildren<UILabel>().text).ToArray());
				create.m_Input.value = "Home";
				// Toggle 2 is LANDMARK in the create popup, whose toggles list ALLIANCE, ENEMY and
				// LANDMARK.
				Assert.True(UICamera.Tap(create.m_Toggles[2].gameObject));
				Assert.True(UICamera.Tap(create.transform.Find("createBtn").gameObject));
				// The server sends the new row back; the list then shows it.
				BootTests.Until(() => DB.DBManager.inst.DB_Bookmark.data.Values.Any(b => b.markName == "Home"));
				Assert.True(UICamera.Tap(UI.UIManager.inst.publicHUD.partKingdom.transform.Find("BookmarkBtn").gameObject));
				PlayerLoop.Frame();
				BookmarkItemRenderer[] rows = UnityEngine.Object.FindObjectOfType<BookmarkPopup>().m_Grid.GetComponentsInChildren<BookmarkItemRenderer>();
				Assert.Contains("Home", rows.Select(r => r.m_TileName.text));

				// The delete is made on the seeded Iron Hills row, not on the one just added.
				Assert.True(UICamera.Tap(rows.First(r => r.m_TileName.text == "Iron Hills").transform.Find("deleteBtn").gameObject));
				PlayerLoop.Frame();
				BookmarkDeletePopup delete = UnityEngine.Object.FindObjectOfType<BookmarkDeletePopup>();
				Assert.Equal("YES", delete.transform.Find("yesBtn/label").GetComponent<UILabel>().text);
				Assert.Equal("NO", delete.transform.Find("noBtn/label").GetComponent<UILabel>().text);
				Hashtable sent = CityJobTests.Sent("Player:deleteBookmark", () => Assert.True(UICamera.Tap(delete.transform.Find("yesBtn").gameObject)));
				// The delete request names the bookmark's place by its x, 130.
				Assert.Equal("130", sent["x"].ToString());
			});
		}

		[Fact]
		public void TeleportBoughtWithGoldSendsTheHighlightsPlace()
		{
			AtTheBookmarkCircle(() =>
			{
				Assert.True(UICamera.Tap(KingdomTouchCircle.Instance.transform.Find("id_teleport").gameObject));
				PlayerLoop.Frame();
				TeleportHighlight highlight = UnityEngine.Object.FindObjectOfType<TeleportHighlight>();
				// The highlight shows the teleport's gold price, 300.
				Assert.Equal("300", highlight.Price.text);
				Assert.True(UICamera.Tap(highlight.BuyAndUseTeleport.gameObject));
				PlayerLoop.Frame();
				// The gold confirmation is found by its path under the UI root, not by type.
				GameObject confirm = UI.UIManager.inst.uiRoot.transform.Find("GoldConsumePopup/ConfirmButton").gameObject;
				Hashtable sent = CityJobTests.Sent("Item:buyAndUseConsumableGoods", () => Assert.True(UICamera.Tap(confirm)));
				// The teleport is sent to the highlighted tile, 130,250, with shop id 4122.
				Assert.Equal("130", sent["map_x"].ToString());
				Assert.Equal("250", sent["map_y"].ToString());
				Assert.Equal("4122", sent["shop_id"].ToString());
			});
		}
			[Fact]
		public void MonsterDetailsAndMiniWonderCircleAttacksSendTheirMarches()
		{
			BootTests.InTheCity(server, () =>
			{
				Assert.True(UICamera.Tap(UI.UIManager.inst.publicHUD.mKingdomBtn));
				BootTests.Until(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode && !UI.UIManager.inst.cloud.gameObject.activeSelf);
				Coordinate den = new Coordinate(1, 118, 236);
				// The den at 118,236 must have turned Encounter before ShowCircleAt, so the
				// monster's details open and not an empty tile's circle.
				BootTests.Until(() => PVPMapData.Instance.GetReferenceAt(den) != null && PVPMapData.Instance.GetReferenceAt(den).TileType == TileType.Encounter);
				// The tile a touch picks (PVPMap.TapInNormalMode): a monster opens its details.
				PVPSystem.inst.Map.ShowCircleAt(den);
				PlayerLoop.Frame();
				PVEMonsterDetailDialog dlg = UnityEngine.Object.FindObjectOfType<PVEMonsterDetailDialog>();
				Assert.Equal("Goblin", dlg.monsterName.text);
				Assert.True(UICamera.Tap(dlg.transform.Find("attackBtn").gameObject));
				PlayerLoop.Frame();
				MarchAllocDlg_Dragon march = UnityEngine.Object.FindObjectOfType<MarchAllocDlg_Dragon>();
				Hashtable sent = CityJobTests.Sent("PVP:startMarch", () => Assert.True(UICamera.Tap(march.transform.Find("BT_March").gameObject)));
				// A march sent from the monster dialog carries type monster_attack.
				Assert.Equal("monster_attack", sent["type"]);
				Assert.Equal("118", sent["x"].ToString());

				// A mini-wonder's circle offers the attack, a march of its own kind.
				Coordinate wonder = new Coordinate(1, 134, 242);
				PVPSystem.inst.Map.GotoLocation(wonder, false);
				// Moving the map there makes its block load; the wait holds until the tile reads
				// WonderTree.
				BootTests.Until(() => PVPMapData.Instance.GetReferenceAt(wonder) != null && PVPMapData.Instance.GetReferenceAt(wonder).TileType == TileType.WonderTree);
				PVPSystem.inst.Map.ShowCircleAt(wonder);
				PlayerLoop.Run(0.5f);
				Assert.True(UICamera.Tap(KingdomTouchCircle.Instance.transform.Find("id_attack").gameObject));
				PlayerLoop.Frame();
				march = UnityEngine.Object.FindObjectOfType<MarchAllocDlg_Dragon>();
				sent = CityJobTests.Sent("PVP:startMarch", () => Assert.True(UICamera.Tap(march.transform.Find("BT_March").gameObject)));
				// The mini-wonder's attack is sent through the same startMarch request, with type
				// wonder_attack.
				Assert.Equal("wonder_attack", sent["type"]);
				Assert.Equal("134", sent["x"].ToString());
			});
		}
	}
}
