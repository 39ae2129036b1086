using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The hero area's jobs from the city with the seed player: research trees and a tech's table of
	// levels, the talent tree, the dragon's rename and skills, the lord's gear.
	[Collection("PlayerLoop")]
	public class HeroJobTests : IClassFixture<GameServerFixture>
	{
		readonly GameServerFixture server;

		public HeroJobTests(GameServerFixture server)
		{
			this.server = server;
		}

		static T Open<T>() where T : Component
		{
			PlayerLoop.Frame();
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		static void Tap(Component root, string path)
		{
			Assert.True(UICamera.Tap(root.transform.Find(path).gameObject));
			PlayerLoop.Frame();
		}

		[Fact]
		public void EconomyTreesTechOpensItsTableOfLevelsWithEachLevelsBonus()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(8, "id_research");
				Open<ResearchBaseDlg>().OnResearchSlotClick(2);
				ResearchTreeDlg tree = Open<ResearchTreeDlg>();
				Assert.Equal("Economy", tree.title.text);
				Tap(tree.grid, "research_resource_production");
				Tap(Open<ResearchDetailDlg>(), "mBuildingInfoDlg/infoBtn");
				ResearchDetailInfoDlg info = Open<ResearchDetailInfoDlg>();
				Assert.Equal("Resource Production", info.BennifitTitles[0].GetComponent<UILabel>().text);
				Assert.False(info.BennifitTitles[1].activeSelf);
				Assert.Equal(new[] { "1 +5.0 %", "2 +10.0 %" }, info.listTable.GetChildList()
					.Select(row => row.Find("Level").GetComponent<UILabel>().text + " " + row.Find("Value_0").GetComponent<UILabel>().text).ToArray());
			});
		}

		[Fact]
		public void DragonsRenameBuysTheRenameItemWithTheTypedNameOnceTheNameIsLongEnough()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(11, "id_dragon_info");
				Tap(Open<DragonPropertyDlg>(), "renameIcon");
				DragonRenamePopup popup = Open<DragonRenamePopup>();
				Assert.Equal("100", popup.mGetAndUseBtnValue.text);
				popup.mCityNameInput.value = "ab";
				Assert.Equal("2/15", popup.mCharsRemainingValue.text);
				Assert.False(popup.mGetAndUseBtn.isEnabled);
				popup.mCityNameInput.value = "Smaug";
				Hashtable sent = CityJobTests.Sent("Item:buyAndUseConsumableGoods", () => Assert.True(UICamera.Tap(popup.mGetAndUseBtn.gameObject)));
				Assert.Equal("Smaug", sent["name"].ToString());
				Assert.Equal(4801, Convert.ToInt32(sent["shop_id"]));
			});
		}
	}
}
