using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The kingdom map from the city: its HUD button switches behind the cloud (the cloud's animation
	// events end the cover and the exit) to the map at the player's city, whose coordinates the HUD
	// shows; the city button goes back; the coordinate search and the bookmarks move the map.
	[Collection("PlayerLoop")]
	public class KingdomJobTests : IClassFixture<GameServerFixture>
	{
		readonly GameServerFixture server;

		public KingdomJobTests(GameServerFixture server)
		{
			this.server = server;
		}

		static PublicHUD Hud
		{
			get { return UI.UIManager.inst.publicHUD; }
		}

		static string[] Shown()
		{
			return new[] { Hud.CurrentX.text, Hud.CurrentY.text };
		}

		void InTheKingdom(Action check)
		{
			BootTests.InTheCity(server, () =>
			{
				Assert.True(UICamera.Tap(Hud.mKingdomBtn));
				BootTests.Until(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode && !UI.UIManager.inst.cloud.gameObject.activeSelf);
				PlayerLoop.Run(0.5f);
				check();
			});
		}

		[Fact]
		public void KingdomButtonOpensTheMapAtTheCityAndTheCityButtonGoesBack()
		{
			InTheKingdom(() =>
			{
				Assert.Equal(new[] { "120", "240" }, Shown());
				// The city's block has been asked of the server.
				Assert.False(PVPMapData.Instance.NeedRequestEnterKingdom(PlayerData.inst.playerCityData.cityLocation));
				Assert.True(Hud.partKingdom.activeSelf);
				Assert.False(Hud.partCity.activeSelf);

				Assert.True(UICamera.Tap(Hud.CityBtn.gameObject));
				BootTests.Until(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.CityMode && !UI.UIManager.inst.cloud.HadCloud);
				Assert.True(Hud.partCity.activeSelf);
				Assert.False(PVPSystem.inst.Map.gameObject.activeSelf);
			});
		}

		[Fact]
		public void TouchAtTheScreensCentreOpensTheCityTilesCircle()
		{
			InTheKingdom(() =>
			{
				// Through Input, as the player's touch: NGUI hit-tests it (the march view's click box at the
				// origin is not NGUI's), the touch filter lets it through and the map takes the tap.
				Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
				Input.Feed(new[] { new UnityEngine.Touch { fingerId = 0, position = centre, phase = TouchPhase.Began } }, null);
				PlayerLoop.Frame();
				Input.Feed(new[] { new UnityEngine.Touch { fingerId = 0, position = centre, phase = TouchPhase.Ended } }, null);
				PlayerLoop.Frame();
				Input.Feed(null, null);
				PlayerLoop.Run(0.5f);
				Assert.True(KingdomTouchCircle.Instance.gameObject.activeInHierarchy);
				Assert.Equal("X:120,Y:240", KingdomTouchCircle.Instance.lblCoord.text);
			});
		}

		[Fact]
		public void CoordinateSearchStartsAtTheCityAndGoesToTheTypedTile()
		{
			InTheKingdom(() =>
			{
				Assert.True(UICamera.Tap(Hud.partKingdom.transform.Find("SearchBtn").gameObject));
				PopupSearchCoordinates search = UnityEngine.Object.FindObjectOfType<PopupSearchCoordinates>();
				Assert.Equal("240", search.inputY.value);
				search.inputX.value = "300";
				search.inputY.value = "no";
				Assert.True(UICamera.Tap(search.transform.Find("goBtn").gameObject));
				PlayerLoop.Run(0.5f);
				// A field that is not a number keeps the last place's value.
				Assert.Equal(new[] { "300", "240" }, Shown());
			});
		}

		[Fact]
		public void BookmarkListShowsTheSavedPlaceAndGoesThere()
		{
			InTheKingdom(() =>
			{
				Assert.True(UICamera.Tap(Hud.partKingdom.transform.Find("BookmarkBtn").gameObject));
				PlayerLoop.Frame();
				BookmarkPopup popup = UnityEngine.Object.FindObjectOfType<BookmarkPopup>();
				Assert.Equal(4, popup.m_Grid.GetComponentsInChildren<BookmarkItemRenderer>().Length);
				Assert.Equal(new[] { "ALL", "ALLIANCE", "ENEMY", "LANDMARK" }, popup.m_Categories.Select(t => t.GetComponentInChildren<UILabel>().text).ToArray());
				// Each tab shows its own: the alliance tab the fields, the landmark tab the hills.
				Assert.True(UICamera.Tap(popup.m_Categories[1].gameObject));
				Assert.Equal("Wheat Fields", popup.m_Grid.GetComponentInChildren<BookmarkItemRenderer>().m_TileName.text);
				Assert.True(UICamera.Tap(popup.m_Categories[3].gameObject));
				BookmarkItemRenderer row = popup.m_Grid.GetComponentInChildren<BookmarkItemRenderer>();
				Assert.Equal("Iron Hills", row.m_TileName.text);

				row.OnGotoClick();
				PlayerLoop.Run(0.5f);
				Assert.Equal(new[] { "130", "250" }, Shown());
			});
		}
			[Fact]
		public void BookmarkArrivingWhileTheListIsOpenGetsItsRow()
		{
			InTheKingdom(() =>
			{
				Assert.True(UICamera.Tap(Hud.partKingdom.transform.Find("BookmarkBtn").gameObject));
				PlayerLoop.Frame();
				BookmarkPopup popup = UnityEngine.Object.FindObjectOfType<BookmarkPopup>();
				Assert.True(UICamera.Tap(popup.m_Categories[3].gameObject));
				System.Collections.Hashtable row = new System.Collections.Hashtable { { "uid", 10001 }, { "k", 1 }, { "x", 140 }, { "y", 260 }, { "name", "Salt Lake" }, { "type", 3 } };
				DB.DBManager.inst.DB_Bookmark.UpdateDatas(new System.Collections.ArrayList { row }, 1);
				// An enemy one is not for the landmark tab.
				row = new System.Collections.Hashtable { { "uid", 10001 }, { "k", 1 }, { "x", 141 }, { "y", 260 }, { "name", "Camp" }, { "type", 2 } };
				DB.DBManager.inst.DB_Bookmark.UpdateDatas(new System.Collections.ArrayList { row }, 1);
				Assert.Equal(new[] { "Goblin Den", "Iron Hills", "Salt Lake" }, popup.m_Grid.GetComponentsInChildren<BookmarkItemRenderer>().Select(r => r.m_TileName.text).OrderBy(n => n).ToArray());
				Assert.True(UICamera.Tap(popup.transform.Find("closeBtn").gameObject));
				PlayerLoop.Frame();
				Assert.False(popup && popup.gameObject.activeInHierarchy);
			});
		}
	}
}
