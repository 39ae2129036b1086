using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
			InTheCity(server, check);
		}

		/// <summary>Boots as the player does into the city, runs the check there, then restarts as the game does.</summary>
		internal static void InTheCity(GameServerFixture server, Action check)
		{
			Application.dataPath = Repo.Data("");
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "boot-tests-" + server.Port);
			PlayerPrefs.SetString(NetApi.ServerUrlField, server.Url);
			NetApi.inst.Dispose();
			UnityPlayer.Program.LoadBootScene();
			Until(() => GameEngine.IsReady());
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

		/// <summary>Runs frames, a little real time apart, until the condition holds or 30 s pass.</summary>
		internal static void Until(Func<bool> done)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!done() && watch.Elapsed.TotalSeconds < 30)
			{
				PlayerLoop.Frame();
				System.Threading.Thread.Sleep(5);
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

		[Fact]
		public void ItemsButtonListsTheBagByPriorityAndATabKeepsItsCategory()
		{
			InTheCity(() =>
			{
				Assert.True(UICamera.Tap(UI.UIManager.inst.publicHUD.mInventoryBtn.gameObject));
				PlayerLoop.Frame();
				ItemStoreDlg list = UI.UIManager.inst.uiRoot.GetComponentInChildren<ItemStore>().itemStoreDlg;
				Func<string[]> counts = () => list.table.GetComponentsInChildren<ItemGroupRenderer>()
					.SelectMany(g => g.itemRenderers).Where(r => r.gameObject.activeSelf).Select(r => r.labels[0].text).ToArray();
				Assert.Equal(new[] { "3", "5", "1", "2" }, counts());

				// The speed-up tab: its two items, in a row that hides its other places.
				Assert.True(UICamera.Tap(list.buttonBar.buttons[3].gameObject));
				Assert.Equal(new[] { "5", "1" }, counts());

				// Using an item that the player holds several of asks how many.
				Assert.True(UICamera.Tap(list.buttonBar.buttons[2].gameObject));
				ItemGroupRenderer row = list.table.GetComponentInChildren<ItemGroupRenderer>();
				row.itemRenderers[0].OnItemClickHandler();
				Assert.True(row.detailContent.activeSelf);
				row.OnUseItem();
				Assert.NotNull(UI.UIManager.inst.uiRoot.GetComponentInChildren<ItemUseOrBuyPopup>());
			});
		}

		[Fact]
		public void VipButtonShowsTheLevelsOpenToThePlayersAndATappedLevelsBenefits()
		{
			InTheCity(() =>
			{
				Assert.True(UICamera.Tap(UI.UIManager.inst.publicHUD.VIPGameobject));
				VIPDlg vip = UI.UIManager.inst.uiRoot.GetComponentInChildren<VIPDlg>();
				Transform grid = vip.levelGrid.transform;
				VIPLevelUIEntry[] levels = Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).GetComponent<VIPLevelUIEntry>()).ToArray();
				Func<string> benefit = () => vip.statGrid.GetComponentInChildren<VIPStatEntry>().statBonusAmount.text;
				// The seed player's 0 points reach level 1 alone.
				Assert.Equal(3, levels.Length);
				Assert.False(levels[0].lockSprite.gameObject.activeSelf);
				Assert.True(levels[2].lockSprite.gameObject.activeSelf);
				Assert.Equal("+5%", benefit());

				Assert.True(UICamera.Tap(levels[2].gameObject));
				Assert.True(levels[2].highlightBackground.gameObject.activeSelf);
				Assert.False(levels[0].highlightBackground.gameObject.activeSelf);
				Assert.Equal("+15%", benefit());
			});
		}
	}
}
