using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The start: the player's boot scene runs GameEngine through the loading sequence against the
	// server stand-in into the city; then the seed player's city and bag answer the game's rules.
	[Collection("PlayerLoop")]
	public class BootTests : IClassFixture<GameServerFixture>
	{
		readonly GameServerFixture server;

		public BootTests(GameServerFixture server)
		{
			this.server = server;
		}

		void InTheCity(Action check)
		{
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "boot-tests-" + server.Port);
			PlayerPrefs.SetString(NetApi.ServerUrlField, server.Url);
			NetApi.inst.Dispose();
			UnityPlayer.Program.LoadBootScene();
			Stopwatch watch = Stopwatch.StartNew();
			while (!GameEngine.IsReady() && watch.Elapsed.TotalSeconds < 30)
			{
				PlayerLoop.Frame();
				System.Threading.Thread.Sleep(5);
			}
			PlayerLoop.Run(1f);
			try
			{
				Assert.True(GameEngine.IsReady());
				check();
			}
			finally
			{
				// The game's own teardown, as a restart runs it, so that other tests start clean.
				GameEngine.Instance.RestartGame();
				PlayerLoop.Frame();
				PlayerLoop.Quit();
			}
		}

		[Fact]
		public void BootReachesTheCityWithTheSeedPlayersHud()
		{
			InTheCity(() =>
			{
				Assert.Equal(GameEngine.GameMode.CityMode, GameEngine.Instance.CurrentGameMode);
				Transform hud = UI.UIManager.inst.publicHUD.transform;
				Assert.Equal("5K", hud.Find("mFood/mValue").GetComponent<UILabel>().text);
				Assert.Equal("500", hud.Find("mGoldValue").GetComponent<UILabel>().text);
			});
		}

		[Fact]
		public void SeedCityAndBagAnswerLevelsQueueCountsAndPrices()
		{
			InTheCity(() =>
			{
				Assert.Equal(2, CityManager.inst.GetHighestBuildingLevelFor("stronghold"));
				Assert.Equal(2, CityManager.inst.GetHighestBuildingLevelFor("barracks"));
				Assert.Equal(0, CityManager.inst.GetHighestBuildingLevelFor("embassy"));
				Assert.Null(CityManager.inst.FindFreeBuildQueueFluxBuilding());

				Assert.Equal(3, ItemBag.Instance.GetItemCount(10001));
				Assert.Equal(3, ItemBag.Instance.GetItemCount("item_food_1k"));
				Assert.Equal(0, ItemBag.Instance.GetItemCount(10002));
				Assert.Equal(0, ItemBag.Instance.GetItemCount("no_such_item"));
				Assert.Equal(5, ItemBag.Instance.GetItemCountByShopID("shopitem_speedup_1m"));
				Assert.Equal(1, ItemBag.Instance.GetShopItemPrice("shopitem_speedup_1m"));
				Assert.Equal(0, ItemBag.Instance.GetShopItemPrice("no_such_shop_row"));
			});
		}
	}
}
