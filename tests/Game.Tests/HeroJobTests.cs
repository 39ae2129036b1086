/*
 * Drives the hero area's dialogs the way a player does, each test inside BootTests.InTheCity so
 * that it starts from a fresh boot and ends with the game's restart. Buildings are reached through
 * CityJobTests.TapCircle by building id, and each screen is found with Open after a frame. Each
 * server request is caught with CityJobTests.Sent, which waits for the echoed parameters, so the
 * checks read what the dialog actually sent. The tests chain dialog to popup in the order the
 * player taps them, so each lookup depends on the tap before it.
 */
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

		/// <summary>
		/// Runs one frame first so a dialog opened by the previous tap is built before the lookup.
		/// FindObjectOfType returns null when no such object is active, which the tests use to
		/// check that a popup has closed.
		/// </summary>
		static T Open<T>() where T : Component
		{
			PlayerLoop.Frame();
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		/// <summary>
		/// An empty path taps the root object itself, as done for skill entries and helm rows;
		/// otherwise the named child is tapped. The tap must land, and one frame follows so its
		/// effect shows.
		/// </summary>
		static void Tap(Component root, string path)
		{
			Assert.True(UICamera.Tap(path == "" ? root.gameObject : root.transform.Find(path).gameObject));
			PlayerLoop.Frame();
		}

		[Fact]
		public void EconomyTreesTechOpensItsTableOfLevelsWithEachLevelsBonus()
		{
			BootTests.InTheCity(server, () =>
			{
				// Building 8 is the seed city's research building; slot 1 of its base dialog opens
				// the Economy tree.
				CityJobTests.TapCircle(8, "id_research");
				Tap(Open<ResearchBaseDlg>(), "ResearchBaseSlot1");
				ResearchTreeDlg tree = Open<ResearchTreeDlg>();
				Assert.Equal("Economy", tree.title.text);
				Tap(tree.grid, "research_resource_production");
				Tap(Open<ResearchDetailDlg>(), "mBuildingInfoDlg/infoBtn");
				ResearchDetailInfoDlg info = Open<ResearchDetailInfoDlg>();
				Assert.Equal("Resource Production", info.BennifitTitles[0].GetComponent<UILabel>().text);
				Assert.False(info.BennifitTitles[1].activeSelf);
				// Each row of the level table pairs its Level label with its first value label, so
				// two rows mean the tech lists exactly levels 1 and 2.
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
				DragonPropertyDlg dlg = Open<DragonPropertyDlg>();
				// After OpensAndCloses on the same icon, the icon is tapped again so the popup is
				// open for the checks below.
				ItemJobTests.OpensAndCloses<DragonRenamePopup>(dlg.transform.Find("renameIcon").gameObject);
				Tap(dlg, "renameIcon");
				DragonRenamePopup popup = Open<DragonRenamePopup>();
				Assert.Equal("100", popup.mGetAndUseBtnValue.text);
				// Two typed letters show as 2/15 and leave the button disabled; the five letters
				// of Smaug then let the purchase go out, carrying the typed name and shop row
				// 4801.
				popup.mCityNameInput.value = "ab";
				Assert.Equal("2/15", popup.mCharsRemainingValue.text);
				Assert.False(popup.mGetAndUseBtn.isEnabled);
				popup.mCityNameInput.value = "Smaug";
				Hashtable sent = CityJobTests.Sent("Item:buyAndUseConsumableGoods", () => Assert.True(UICamera.Tap(popup.mGetAndUseBtn.gameObject)));
				Assert.Equal("Smaug", sent["name"].ToString());
				Assert.Equal(4801, Convert.ToInt32(sent["shop_id"]));
			});
		}

		[Fact]
		public void DragonsLearnedSkillUpgradesToItsNextLevelAndAllSkillsResetWithTheResetItem()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(11, "id_dragon_skills");
				DragonSkillDlg dlg = Open<DragonSkillDlg>();
				// The seed dragon holds level 2 of Swift Wings in its one attack slot.
				Assert.Equal("2", dlg.container[0].skills[0].skillLev.text);
				Assert.Equal("Dragon Lv. 2", dlg.container[0].skills[1].requireLabel.text);
				// Taps the learned skill's own entry, which opens its upgrade popup showing the
				// next level, 3.
				Tap(dlg.container[0].skills[0], "");
				DragonSkillUpgradePopup popup = Open<DragonSkillUpgradePopup>();
				Assert.Equal("3", popup.levelLabel.text);
				Assert.Equal("50/40", popup.item1.contentLabel.text);
				Hashtable sent = CityJobTests.Sent("dragon:upgradeSkill", () => Assert.True(UICamera.Tap(popup.upgradeBtn.gameObject)));
				Assert.Equal(7703, Convert.ToInt32(sent["skill_id"]));
				// The reward label is read after the upgrade request has been echoed, with the
				// popup still open.
				Assert.Equal("Power", popup.reward0.contentLabel.text);
				// The light points' offer and this group's reset open their item popups.
				Tap(popup, "getMoreLightPointBtn");
				Assert.Equal("100 Light Points", Open<ItemUseOrBuyPopup>().itemName.text);
				// Open is called again rather than reusing the popup, which also runs the frame
				// that lets the close take effect.
				Tap(Open<ItemUseOrBuyPopup>(), "closeBtn");
				ItemJobTests.OpensAndCloses<UseOrBuyAndUseItemPopup>(popup.resetSkillBtn.gameObject);
				Tap(popup, "closeButton");

				// The reset button on the skill dialog offers the reset item for 500, bought with
				// shop row 4802.
				Tap(dlg, "resetButton");
				UseOrBuyAndUseItemPopup reset = Open<UseOrBuyAndUseItemPopup>();
				Assert.Equal("500", reset.priceLabel.text);
				Assert.Equal("Resets all of your dragon's skills and gives back their points.", reset.itemDesc.text);
				sent = CityJobTests.Sent("Item:buyAndUseConsumableGoods", () => Assert.True(UICamera.Tap(reset.transform.Find("confirmBtn").gameObject)));
				Assert.Equal(4802, Convert.ToInt32(sent["shop_id"]));
			});
		}

		[Fact]
		public void DragonsDefenseTabAssignsTheLearnedDarkSkillToTheDefenseColumn()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(11, "id_dragon_skills");
				Tap(Open<DragonSkillDlg>(), "assignButton");
				DragonSkillConfigDialog dialog = Open<DragonSkillConfigDialog>();
				// The fourth slot opens at dragon level 4.
				Assert.Equal("Lv. 4", dialog.m_SkillBar.m_Slots[3].m_SlotUnlockLevel.text);
				// The second toggle shows the dark skills; the light grid has no entries in it.
				Assert.True(UICamera.Tap(dialog.m_Toggles[1].gameObject));
				Assert.Equal(0, dialog.m_LightPanel.m_Grid.transform.childCount);
				Tap(dialog.m_DarkPanel.m_Grid, "m_ItemPrefab(Clone)");
				// The detail popup may need more than one frame to appear, so frames run until it
				// exists, for up to 30 seconds.
				BootTests.Until(() => UnityEngine.Object.FindObjectOfType<DragonSkillDetailPopup>() != null);
				Tap(Open<DragonSkillDetailPopup>(), "closeBtn");
				// Checks that the close button really removed the popup before it is opened a
				// second time.
				Assert.Null(Open<DragonSkillDetailPopup>());
				Tap(dialog.m_DarkPanel.m_Grid, "m_ItemPrefab(Clone)");
				BootTests.Until(() => UnityEngine.Object.FindObjectOfType<DragonSkillDetailPopup>() != null);
				DragonSkillDetailPopup detail = Open<DragonSkillDetailPopup>();
				Assert.Equal("Healing Breath", detail.m_SkillName.text);
				Hashtable sent = CityJobTests.Sent("dragon:updateSkillColumn", () => Assert.True(UICamera.Tap(detail.m_Distribute.gameObject)));
				// The skill_column table's defend entry is a list; its ids are compared as
				// strings, so the number type of the echo does not matter.
				Assert.Equal(new[] { "7711" }, ((ArrayList)((Hashtable)sent["skill_column"])["defend"]).Cast<object>().Select(id => id.ToString()).ToArray());

				// The dark skill sent again, then taken away: its group is no longer learned, and the tab lists it no more.
				ArrayList row = new ArrayList { Utils.Hash("uid", 10001, "skill_id", 7711) };
				// The delete carries a stamp one greater than the set, so it is applied after the
				// set for the same row.
				long now = (long)NetServerTime.inst.ServerTimestamp * 1000;
				DB.DBManager.inst.ReciveDatas(Utils.Hash("set", Utils.Hash("dragon_skill", row)), now);
				DB.DBManager.inst.ReciveDatas(Utils.Hash("del", Utils.Hash("dragon_skill", row)), now + 1);
				// Switching to the first toggle and back makes the dark tab list its skills anew
				// from the changed data.
				Assert.True(UICamera.Tap(dialog.m_Toggles[0].gameObject));
				Assert.True(UICamera.Tap(dialog.m_Toggles[1].gameObject));
				PlayerLoop.Frame();
				Assert.Equal(0, dialog.m_DarkPanel.m_Grid.transform.childCount);
			});
		}

		[Fact]
		public void LordsWeaponInTheBagIsEquippedAndTheWornHelmReplacedOrRemoved()
		{
			BootTests.InTheCity(server, () =>
			{
				// The hero portrait on the HUD opens the player's profile, whose equipment slots
				// open the equipment dialog.
				Assert.True(UICamera.Tap(UI.UIManager.inst.publicHUD.heroMiniDlg.gameObject));
				PlayerProfileDlg profile = Open<PlayerProfileDlg>();
				Tap(profile, "equipment/weapon");
				PlayerEquipmentDialog weapon = Open<PlayerEquipmentDialog>();
				Assert.Equal("Iron Sword", weapon.transform.Find("m_ItemName").GetComponent<UILabel>().text);
				Hashtable sent = CityJobTests.Sent("Hero:equip", () => Tap(weapon, "m_RightNormal/m_EquipButton"));
				// Item 501 is the Iron Sword in the bag; the treasury test decomposes the same id.
				Assert.Equal(501, Convert.ToInt32(sent["item_id"]));
				Tap(weapon, "closeBtn");

				Tap(Open<PlayerProfileDlg>(), "equipment/helm");
				PlayerEquipmentDialog helm = Open<PlayerEquipmentDialog>();
				Assert.Equal("Iron Helm", helm.transform.Find("m_ItemName").GetComponent<UILabel>().text);
				// The equip button is hidden because the listed helm is the one already worn.
				Assert.False(helm.transform.Find("m_RightNormal/m_EquipButton").gameObject.activeSelf);
				// The bag's second Iron Helm, listed after the worn one, replaces it.
				Transform[] helms = helm.transform.Find("m_ItemGrid").Cast<Transform>().ToArray();
				// Selecting the second grid row picks the spare helm 503, so the replace sends old
				// 502 and new 503.
				Tap(helms[1], "");
				sent = CityJobTests.Sent("Hero:replaceEquipment", () => Tap(helm, "m_RightNormal/m_ReplaceButton"));
				Assert.Equal(502, Convert.ToInt32(sent["old_item_id"]));
				Assert.Equal(503, Convert.ToInt32(sent["new_item_id"]));
				// Selecting the first row again picks the worn helm 502, which the unequip button
				// then sends.
				Tap(helms[0], "");
				sent = CityJobTests.Sent("Hero:unequip", () => Tap(helm, "m_RightNormal/m_UnequipButton"));
				Assert.Equal(502, Convert.ToInt32(sent["item_id"]));
			});
		}

		/// <summary>
		/// Shared by both treasury tests: building 9's armory button opens the treasury dialog.
		/// </summary>
		static EquipmentTreasuryDlg Treasury()
		{
			CityJobTests.TapCircle(9, "id_armory");
			return Open<EquipmentTreasuryDlg>();
		}

		[Fact]
		public void TreasurysFragmentsCombineIntoTheirBlueprintAndSellForWood()
		{
			BootTests.InTheCity(server, () =>
			{
				ScrollChipContent chips = Treasury().scrollChipContent;
				// Six fragments of the five that the boots' blueprint needs.
				Assert.Equal("[FFFFFF]6[-]/5", chips.requireIcon.transform.Find("labels").GetComponent<UILabel>().text);
				// The seed answers the combine with the blueprint made.
				CityJobTests.Sent("Blacksmith:combineScroll", () => Tap(chips, "synthesizeBtn"));
				BootTests.Until(() => UnityEngine.Object.FindObjectOfType<ScrollChipSynthesizeSuccessfullyPopup>() != null);
				ScrollChipSynthesizeSuccessfullyPopup combined = Open<ScrollChipSynthesizeSuccessfullyPopup>();
				Assert.Equal("Leather Boots Blueprint", combined.scrollComponent.nameLabel.text);
				Tap(combined, "closeBtn");

				Tap(chips, "sellBtn");
				Tap(Open<SellScrollChipPopup>(), "closeBtn");
				Assert.Null(Open<SellScrollChipPopup>());
				Tap(chips, "sellBtn");
				SellScrollChipPopup sell = Open<SellScrollChipPopup>();
				// One fragment sells for 10 wood. Typing 9 is held to the 6 owned, giving 60;
				// typing 3 and pressing + gives 4, or 40, and - brings it back to 3, the amount
				// sent.
				Assert.Equal("10", sell.woodLabel.text);
				// A typed count over the 6 owned is held to 6; the + and - step it.
				sell.progress.input.value = "9";
				Assert.Equal("60", sell.woodLabel.text);
				sell.progress.input.value = "3";
				Tap(sell.progress, "plusBtn");
				Assert.Equal("40", sell.woodLabel.text);
				Tap(sell.progress, "minusBtn");
				Hashtable sent = CityJobTests.Sent("Blacksmith:sellItem", () => Tap(sell, "sellBtn"));
				Assert.Equal(9301, Convert.ToInt32(sent["item_id"]));
				Assert.Equal(3, Convert.ToInt32(sent["amount"]));
			});
		}

		[Fact]
		public void TreasurySellsTheOwnedBlueprintAndDecomposesAPieceOfGear()
		{
			BootTests.InTheCity(server, () =>
			{
				EquipmentTreasuryDlg treasury = Treasury();
				// The second tab lists the blueprints; its first benefit row names March Speed.
				Assert.True(UICamera.Tap(treasury.tabBar.bar.buttons[1].gameObject));
				Assert.Equal("March Speed", treasury.scrollContent.content.info.benefitContent.grid.transform.GetChild(0).Find("descriptionLabel").GetComponent<UILabel>().text);
				Tap(treasury.scrollContent, "sellBtn");
				Tap(Open<SellScrollPopup>(), "closeBtn");
				Assert.Null(Open<SellScrollPopup>());
				Tap(treasury.scrollContent, "sellBtn");
				SellScrollPopup sell = Open<SellScrollPopup>();
				Assert.Equal("Leather Boots Blueprint", sell.itemNameLabel.text);
				// One blueprint sells for 100 wood; + makes it 2 and 200, and the request sends
				// amount 2 for blueprint 9102.
				Assert.Equal("100", sell.woodLabel.text);
				Tap(sell.progress, "plusBtn");
				Assert.Equal("200", sell.woodLabel.text);
				Hashtable sent = CityJobTests.Sent("Blacksmith:sellItem", () => Tap(sell, "sellBtn"));
				Assert.Equal(9102, Convert.ToInt32(sent["item_id"]));
				Assert.Equal(2, Convert.ToInt32(sent["amount"]));

				// The third tab lists the gear, with the Iron Sword, item 501, shown first.
				Assert.True(UICamera.Tap(treasury.tabBar.bar.buttons[2].gameObject));
				Assert.Equal("Iron Sword", treasury.equipmentContent.info.equipComponent.equipmentScrollName.text);
				Tap(treasury.equipmentContent, "btns/decomposeBtn");
				// Opening and closing the decompose popup once checks its close button before the
				// real decompose.
				Tap(Open<EquipmentDecomposePopup>(), "closeBtn");
				Assert.Null(Open<EquipmentDecomposePopup>());
				Tap(treasury.equipmentContent, "btns/decomposeBtn");
				EquipmentDecomposePopup decompose = Open<EquipmentDecomposePopup>();
				sent = CityJobTests.Sent("Blacksmith:disassemble", () => Tap(decompose, "decomposeBtn"));
				Assert.Equal(501, Convert.ToInt32(sent["item_id"]));
			});
		}

		[Fact]
		public void ForgesInstantForgeAsksForItsGoldThenShowsTheForgedPiece()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(9, "id_blacksmith");
				EquipmentForgeDlg forge = Open<EquipmentForgeDlg>();
				// The instant button sits under the normal group at the bottom of the forge's info
				// panel and first asks for confirmation of the gold cost.
				Tap(forge.content.info.bottom, "normal/instantBtn");
				GoldConsumePopup confirm = Open<GoldConsumePopup>();
				Assert.Equal("Spend 10 gold to forge it at once?", confirm.transform.Find("LB_description").GetComponent<UILabel>().text);
				Hashtable sent = CityJobTests.Sent("Blacksmith:forge", () => Tap(confirm, "ConfirmButton"));
				// The success popup appears only after the server's answer is handled, so frames
				// run until it exists.
				BootTests.Until(() => UnityEngine.Object.FindObjectOfType<EquipmentForgeSuccessfullyPopup>() != null);
				// The seed answers an instant forge with the piece made.
				Assert.Equal(9003, Convert.ToInt32(sent["equip_id"]));
				Assert.Equal("Leather Boots", Open<EquipmentForgeSuccessfullyPopup>().equipmentName.text);
				// Closing the success popup removes it, which the null lookup after it confirms.
				Tap(Open<EquipmentForgeSuccessfullyPopup>(), "closeBtn");
				Assert.Null(Open<EquipmentForgeSuccessfullyPopup>());
			});
		}
	}
}
