using System.Collections;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The city's fixed buildings beyond the seed's first ones: the dragon lair's dragon button opens
	// the dragon's info, the walls' defense button the wall's defense, the wishing well's wish button
	// the wishing well, which sends a wish for the resource tapped.
	[Collection("PlayerLoop")]
	public class DragonJobTests : IClassFixture<GameServerFixture>
	{
		readonly GameServerFixture server;

		public DragonJobTests(GameServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void DragonLairsInfoButtonShowsTheSeedDragonsLevelAndExperience()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(11, "id_dragon_info");
				DragonPropertyDlg dlg = Object.FindObjectOfType<DragonPropertyDlg>();
				Assert.Equal("Ember", dlg.dragonName.text);
				Assert.Equal("1", dlg.powerItem.level.text);
				// 40 xp of the 100 that level 2 needs.
				Assert.Equal("40/100", dlg.powerItem.exp.text);
				Assert.Equal(0.5f, dlg.powerItem.progressBar.value);
				// The power icon opens the dragon's stats; its close button closes them.
				Assert.True(UICamera.Tap(dlg.transform.Find("powerItem/powerIcon").gameObject));
				DragonStatsInfoPopup stats = null;
				BootTests.Until(() => (stats = Object.FindObjectOfType<DragonStatsInfoPopup>()) != null);
				Assert.True(UICamera.Tap(stats.transform.Find("closeButton").gameObject));
				BootTests.Until(() => Object.FindObjectOfType<DragonStatsInfoPopup>() == null);
			});
		}

		[Fact]
		public void WallsDefenseShowsTheCitysDefenseAgainstTheWallsLimitAndRepairs()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(10, "id_wall_defense");
				WallDefense dlg = Object.FindObjectOfType<WallDefense>();
				PlayerLoop.Frame();
				Assert.Equal("CITY DEFENSE: 100/1,000", dlg.m_DefenseLabel.text);
				Assert.False(dlg.m_Extinguish.isEnabled);
				Hashtable sent = CityJobTests.Sent("City:addCityDefenseValue", () => Assert.True(UICamera.Tap(dlg.m_IncreaseDefense.gameObject)));
				Assert.Equal("20001", sent["city_id"].ToString());
			});
		}

		[Fact]
		public void WishingWellOffersTheUnlockedResourcesForFreeGemsAndWishesTheTappedOne()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(12, "id_wish");
				WishWellPopup popup = Object.FindObjectOfType<WishWellPopup>();
				BootTests.Until(() => popup.m_GemCount.text != "");
				Assert.Equal("FREE : 3", popup.m_GemCount.text);
				Assert.Equal("1,000", popup.m_WishWellItems[0].m_Count.text);
				// The stronghold's level 2 unlocks ore, not yet silver.
				Assert.True(popup.m_WishWellItems[2].gameObject.activeSelf);
				Assert.False(popup.m_WishWellItems[3].gameObject.activeSelf);

				Hashtable sent = CityJobTests.Sent("Wishing:wish", () => Assert.True(UICamera.Tap(popup.m_WishWellItems[0].gameObject)));
				Assert.Equal("food", sent["type"].ToString());
				Assert.True(UICamera.Tap(popup.transform.Find("closeBtn").gameObject));
				PlayerLoop.Frame();
				Assert.Null(Object.FindObjectOfType<WishWellPopup>());
			});
		}
	}
}
