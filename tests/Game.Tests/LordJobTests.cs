/*
 * Checks the lord's screens reached from the city: the profile, the university's research, the
 * forge and the talent panel. Each test boots into the city, opens its screen through the HUD or a
 * building's circle, and asserts labels filled from the default seed. It also checks the research
 * or forge request sent, caught either by a listener on the action's port or through
 * CityJobTests.Sent. Only the instant research test compares a value the UI showed with the value
 * sent.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The lord's jobs from the city: the profile from the HUD's hero portrait, research from the
	// university's circle of buttons, the forge from the forge's, the talent panel from the HUD.
	[Collection("PlayerLoop")]
	public class LordJobTests : IClassFixture<GameServerFixture>
	{
		/// <summary>
		/// The default server fixture, shared by every test in the class.
		/// </summary>
		readonly GameServerFixture server;

		public LordJobTests(GameServerFixture server)
		{
			this.server = server;
		}

		// A tap on the building, then on its circle's button.
		static void TapCircleButton(BuildingController building, string button)
		{
			// No frame runs between the two taps, so the circle's button must be findable right
			// after the building is tapped. One frame after the button lets its dialog appear.
			Assert.True(UICamera.Tap(building.gameObject));
			Assert.True(UICamera.Tap(CityTouchCircle.Instance.transform.Find(button).gameObject));
			PlayerLoop.Frame();
		}

		static string Label(Component root, string path)
		{
			// Find returns null for a wrong path, so a bad path throws here rather than returning
			// an empty text.
			return root.transform.Find(path).GetComponent<UILabel>().text;
		}

		[Fact]
		public void HeroPortraitOpensTheProfileWithTheSeedPlayersNamePowerAndLevelProgress()
		{
			BootTests.InTheCity(server, () =>
			{
				PublicHUD hud = UI.UIManager.inst.publicHUD;
				Assert.Equal("2", hud.heroMiniDlg.level.text);
				Assert.True(UICamera.Tap(hud.heroMiniDlg.gameObject));
				PlayerLoop.Frame();
				PlayerProfileDlg profile = UnityEngine.Object.FindObjectOfType<PlayerProfileDlg>();
				Assert.Equal("Aldric", profile.info.nameValue.text);
				// The profile shows the seed player's power, 1250.
				Assert.Equal("1250", profile.info.powerValue.text);
				// Level 2 runs from 100 to 300 xp: the seed's 150 is 50 of 200.
				Assert.Equal("50/200", profile.expSlider.contextLable.text);
			});
		}

		[Fact]
		public void UniversityListsATreesResearchesAndStartsOneWithAResearchRequest()
		{
			BootTests.InTheCity(server, () =>
			{
				TapCircleButton(CitadelSystem.inst.GetUniversity(), "id_research");
				// Slot 0 of the research base opens the first tree. Its rows show current over
				// maximum rank.
				Assert.True(UICamera.Tap(UnityEngine.Object.FindObjectOfType<ResearchBaseDlg>().transform.Find("ResearchBaseSlot0").gameObject));
				PlayerLoop.Frame();
				ResearchTreeDlg tree = UnityEngine.Object.FindObjectOfType<ResearchTreeDlg>();
				Assert.Equal(new[] { "0/2", "0/1" }, tree.grid.GetChildList().Select(t => Label(t, "rank")).ToArray());

				Assert.True(UICamera.Tap(tree.grid.transform.Find("research_construction_speed").gameObject));
				PlayerLoop.Frame();
				ResearchDetailDlg detail = UnityEngine.Object.FindObjectOfType<ResearchDetailDlg>();
				Hashtable sent = null;
				// The listener just stores the payload of the next startResearch answer. The wait
				// below ends on it.
				MessageHub.inst.GetPortByAction("Research:startResearch").AddEvent(payload => sent = payload as Hashtable);
				Assert.True(UICamera.Tap(detail.transform.Find("mBuildingInfoDlg/mBuildBtn").gameObject));
				BootTests.Until(() => sent != null);
				// The stand-in echoes the request: level 1 of the line, paid with resources.
				Assert.Equal(8101, Convert.ToInt32(sent["research_id"]));
				Assert.Equal(20001, Convert.ToInt32(sent["city_id"]));
				Assert.False(Convert.ToBoolean(sent["instant"]));
				PlayerLoop.Frame();
				// The frame after the answer hides the detail dialog.
				Assert.False(detail.gameObject.activeInHierarchy);
			});
		}

		[Fact]
		public void InstantResearchWithTheResourcesAtHandSendsTheGoldItAskedFor()
		{
			BootTests.InTheCity(server, () =>
			{
				TapCircleButton(CitadelSystem.inst.GetUniversity(), "id_research");
				Assert.True(UICamera.Tap(UnityEngine.Object.FindObjectOfType<ResearchBaseDlg>().transform.Find("ResearchBaseSlot0").gameObject));
				PlayerLoop.Frame();
				Assert.True(UICamera.Tap(UnityEngine.Object.FindObjectOfType<ResearchTreeDlg>().grid.transform.Find("research_construction_speed").gameObject));
				PlayerLoop.Frame();
				ResearchDetailDlg detail = UnityEngine.Object.FindObjectOfType<ResearchDetailDlg>();
				// The instant price is read from the label before tapping, to compare with the
				// gold sent.
				string price = Label(detail, "mBuildingInfoDlg/mInstantValue");
				Assert.True(UICamera.Tap(detail.transform.Find("mBuildingInfoDlg/mInstBuidBtn").gameObject));
				PlayerLoop.Frame();
				GoldConsumePopup ask = UnityEngine.Object.FindObjectOfType<GoldConsumePopup>();
				Hashtable sent = CityJobTests.Sent("Research:startResearch", () => Assert.True(UICamera.Tap(ask.transform.Find("ConfirmButton").gameObject)));
				Assert.True(Convert.ToBoolean(sent["instant"]));
				// The seed player holds the resources; the gold is still the instant price shown.
				Assert.Equal(price.Replace(",", ""), sent["gold"].ToString());
			});
		}

		[Fact]
		public void ForgeListsTheOwnedBlueprintAndForgesItWithAForgeRequest()
		{
			BootTests.InTheCity(server, () =>
			{
				TapCircleButton(CitadelSystem.inst.GetForge(), "id_blacksmith");
				EquipmentForgeDlg forge = UnityEngine.Object.FindObjectOfType<EquipmentForgeDlg>();
				// The seed player owns the boots' blueprint (and the helm and sword, whose forging is hidden).
				Assert.False(forge.empty.activeSelf);
				// The boots' blueprint is on the first tab, with a forge time of 10 minutes.
				Assert.Equal("Leather Boots Blueprint", forge.content.info.scrollEquipment.nameLabel.text);
				Assert.Equal("00:10:00", forge.content.info.bottom.timeCost.text);
				// The sword's blueprint tab: the sword is owned, so its forge is not offered.
				Assert.True(UICamera.Tap(forge.tabBar.buttons[1].gameObject));
				Assert.True(forge.content.info.bottom.hasEquipment.activeSelf);
				Assert.False(forge.content.info.bottom.normalBtn.gameObject.activeInHierarchy);
				Assert.False(forge.content.info.bottom.instantBtn.gameObject.activeInHierarchy);
				// Returns to the boots' tab before forging, so the normal button belongs to scroll
				// 9102.
				Assert.True(UICamera.Tap(forge.tabBar.buttons[0].gameObject));
				Hashtable sent = CityJobTests.Sent("Blacksmith:forge", () => Assert.True(UICamera.Tap(forge.content.info.bottom.normalBtn.gameObject)));
				Assert.Equal(9102, Convert.ToInt32(sent["scroll_id"]));
				Assert.False(Convert.ToBoolean(sent["instant"]));
			});
		}

		[Fact]
		public void TalentButtonOpensTheTalentPanelAndItsCloseHidesIt()
		{
			BootTests.InTheCity(server, () =>
			{
				TalentMiniDlg talents = UI.UIManager.inst.publicHUD.talentMiniDlg;
				// The panel toggles in place: it shows on the tap and hides on its close, with no
				// frame needed in between.
				Assert.False(talents.panel.activeSelf);
				Assert.True(UICamera.Tap(UI.UIManager.inst.publicHUD.transform.Find("mTalentBtn").gameObject));
				Assert.True(talents.panel.activeSelf);
				Assert.True(UICamera.Tap(talents.panel.transform.Find("closeBtn").gameObject));
				Assert.False(talents.panel.activeSelf);
			});
		}
	}
}
