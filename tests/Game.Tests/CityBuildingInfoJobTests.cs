/*
 * Exercises building dialogs in the seed city. Each test opens a building's circle menu or taps a
 * building, walks through the popups it opens, and checks either the labels shown or the request
 * captured by CityJobTests.Sent. Child and TapFor are helpers that the other test classes share.
 * TapFor asserts that the tap was taken and waits for a component of the requested type before
 * returning it, so the next step does not act on a popup that has not opened yet.
 */
using System;
using System.Collections;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// More of the city's jobs from the seed city: a unit's details and its dismissal, the wounded's
	// dismissal, a building's demolition, the city's stats, the
	// parade ground's army, building on an empty plot, the city's
	// new name, the fortress's traps.
	[Collection("PlayerLoop")]
	public class CityBuildingInfoJobTests : IClassFixture<GameServerFixture>
	{
		readonly GameServerFixture server;

		public CityBuildingInfoJobTests(GameServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// name may be a slash-separated path. A missing child makes Find return null, and the
		/// .gameObject access then throws, failing the test at that point.
		/// </summary>
		internal static GameObject Child(Component parent, string name)
		{
			return parent.transform.Find(name).gameObject;
		}

		/// <summary>Taps the object, then waits for the view of that type that it opens.</summary>
		internal static T TapFor<T>(GameObject button) where T : Component
		{
			Assert.True(UICamera.Tap(button));
			BootTests.Until(() => UnityEngine.Object.FindObjectOfType<T>() != null);
			// Searches the scene again once the wait ends and returns the first component of that
			// type that it finds.
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		[Fact]
		public void TroopDetailsDismissTheTypedCountCappedAtTheTroopsOwned()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(6, "id_train");
				TrainTroopDlg dlg = UnityEngine.Object.FindObjectOfType<TrainTroopDlg>();
				BarracksMoreInfoPopup details = TapFor<BarracksMoreInfoPopup>(dlg.moreInfoBtn.gameObject);
				Assert.Equal("10", details.quantityLabel.text);

				// Typing 900 when only 10 troops are owned is clamped to 10 by the input, so the
				// dismissal can never ask for more than the player has.
				details.dismissInputLabel.value = "900";
				Assert.Equal("10", details.dismissInputLabel.value);
				DismissTroopConfirmPopup confirm = TapFor<DismissTroopConfirmPopup>(Child(details, "dismissBtn"));
				Hashtable sent = CityJobTests.Sent("City:dismissTroops", () => Assert.True(UICamera.Tap(Child(confirm, "m_OkayButton"))));
				// The troops table is keyed by unit id, infantry_t2, and holds the count to
				// dismiss.
				Assert.Equal("10", ((Hashtable)sent["troops"])["infantry_t2"].ToString());
			});
		}

		[Fact]
		public void HospitalDismissesTheSlidersShareOfAWoundedType()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(7, "id_heal");
				HospitalHealDlg dlg = UnityEngine.Object.FindObjectOfType<HospitalHealDlg>();
				HealUnitRender row = dlg.grid.GetComponentInChildren<HealUnitRender>();
				DissmissHealTroopPopup popup = TapFor<DissmissHealTroopPopup>(row.disMissBtn.gameObject);
				Assert.Equal("20", popup.countLabel.text);

				// The slider sets a share of the 20 wounded: 0.25 × 20 = 5, the count sent below.
				popup.countSlider.value = 0.25f;
				Hashtable sent = CityJobTests.Sent("City:dismissHospitalTroops", () => Assert.True(UICamera.Tap(Child(popup, "dismissBtn"))));
				Assert.Equal("5", ((Hashtable)sent["troops"])["infantry_t1"].ToString());
			});
		}

		[Fact]
		public void HouseInfoDemolishesAfterBothConfirmations()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(5, "id_info");
				BuildingInfoBaseDlg info = UnityEngine.Object.FindObjectOfType<BuildingInfoBaseDlg>();
				// Its MORE INFO popup closes by its button.
				BuildingInfoMoreInfoBasePopup more = TapFor<BuildingInfoMoreInfoBasePopup>(info.rightBtn.gameObject);
				Assert.True(UICamera.Tap(Child(more, "closeBtn")));
				PlayerLoop.Frame();
				Assert.Null(UnityEngine.Object.FindObjectOfType<BuildingInfoMoreInfoBasePopup>());
				// The info dialog's left button starts the demolition, which passes through
				// DestroyConfirmPopup and then FinalDeconstructConfirmPopup before anything is
				// sent.
				DestroyConfirmPopup first = TapFor<DestroyConfirmPopup>(info.leftBtn.gameObject);
				FinalDeconstructConfirmPopup last = TapFor<FinalDeconstructConfirmPopup>(Child(first, "destroyBtn"));
				Assert.NotNull(last.mIcon.GetComponentInChildren<UI2DSprite>());

				Hashtable sent = CityJobTests.Sent("City:deconstructObject", () => Assert.True(UICamera.Tap(last.yesBtn.gameObject)));
				Assert.Equal("5", sent["building_id"].ToString());
			});
		}

		[Fact]
		public void CityStatsListEachTabsBuildingsWithTheirIconAndRate()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(1, "id_boost_list");
				CityStatsPopup stats = UnityEngine.Object.FindObjectOfType<CityStatsPopup>();
				CityResouceBuildingItem row = stats.grid.GetComponentInChildren<CityResouceBuildingItem>();
				// Rows show their rate per hour, as in "100/h", with the building's level sprite
				// as the icon.
				Assert.Equal("100/h", row.speed.text);
				Assert.Equal("ui_farm_l1(Clone)", row.buildingContainer.GetComponentInChildren<UI2DSprite>().name);

				// The second tab rebuilds the grid, so the row is looked up again rather than
				// reused.
				Assert.True(UICamera.Tap(stats.buttonBar.buttons[1].gameObject));
				row = stats.grid.GetComponentInChildren<CityResouceBuildingItem>();
				Assert.Equal("ui_lumber_mill_l1(Clone)", row.buildingContainer.GetComponentInChildren<UI2DSprite>().name);
				Assert.Equal("100/h", stats.baseValueLabel.text);
			});
		}

		[Fact]
		public void ParadeGroundListsTheArmyAndEachClassShare()
		{
			BootTests.InTheCity(server, () =>
			{
				BuildingController ground = Array.Find(UnityEngine.Object.FindObjectsOfType<BuildingController>(), b => b.IsParadeGround);
				ParadeGroundDlg dlg = TapFor<ParadeGroundDlg>(ground.gameObject);
				ParadeGroundDlgDetailSlot[] rows = dlg.grid.GetComponentsInChildren<ParadeGroundDlgDetailSlot>();
				string[] counts = Array.ConvertAll(rows, r => r.transform.Find("troopCount").GetComponent<UILabel>().text);
				// Sorted because the grid's row order is not part of what is checked.
				Array.Sort(counts);
				Assert.Equal(new[] { "10/10", "50/50" }, counts);
				// The first class holds the whole army and the second holds none.
				Assert.Equal("100%", dlg.classProgress[0].percentText.text);
				Assert.Equal("0%", dlg.classProgress[1].percentText.text);
			});
		}

		[Fact]
		public void AnEmptyRuralPlotOffersRuralBuildingsAndBuildsTheChosenOne()
		{
			BootTests.InTheCity(server, () =>
			{
				ConstructionSelectDlg menu = TapFor<ConstructionSelectDlg>(CitadelSystem.inst.MapRoot.transform.Find("Plot14").gameObject);
				// The button names come back in grid order, one per rural building that can be
				// built on this plot.
				Assert.Equal(new[] { "farm", "lumber_mill", "mine" }, Array.ConvertAll(menu.grid.GetComponentsInChildren<UIButton>(), b => b.name));
				BuildingConstruction dlg = TapFor<BuildingConstruction>(Child(menu.grid, "mine"));
				Hashtable sent = CityJobTests.Sent("City:addObject", () => Assert.True(UICamera.Tap(dlg.mBuildBtn.gameObject)));
				// The tapped plot was Plot14, and the request carries slot 14 along with the
				// chosen type.
				Assert.Equal("14", sent["slot_id"].ToString());
				Assert.Equal("mine", sent["type"].ToString());
			});
		}

		[Fact]
		public void RenamingTheCityChecksTheNameThenBuysTheRenameWithIt()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(1, "id_info");
				BuildingInfoStronghold info = UnityEngine.Object.FindObjectOfType<BuildingInfoStronghold>();
				RenameCity rename = TapFor<RenameCity>(Child(info, "renameBtn"));
				// The buy button stays disabled until a name has passed the availability check.
				Assert.False(rename.mGetAndUseBtn.isEnabled);
				// The name it shows at first is not checked.
				PlayerLoop.Run(0.2f);
				// Setting the input's value starts the availability check, which is sent with the
				// typed name.
				Hashtable check = CityJobTests.Sent("City:checkCityNameAvailable", () => rename.mCityNameInput.value = "Ravenhold");
				Assert.Equal("Ravenhold", check["name"].ToString());
				BootTests.Until(() => rename.mGetAndUseBtn.isEnabled);
				Hashtable sent = CityJobTests.Sent("Item:buyAndUseConsumableGoods", () => Assert.True(UICamera.Tap(rename.mGetAndUseBtn.gameObject)));
				Assert.Equal("Ravenhold", sent["name"].ToString());
				// Once the purchase has gone through, the city's local name already holds the new
				// value.
				Assert.Equal("Ravenhold", CityManager.inst.GetName());
			});
		}

		[Fact]
		public void FortressShowsItsTrapsDetailsAndBuildsTheTypedCount()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(14, "id_build");
				TrainTroopDlg dlg = UnityEngine.Object.FindObjectOfType<TrainTroopDlg>();
				PlayerLoop.Run(0.1f);
				BarracksMoreInfoPopup details = TapFor<BarracksMoreInfoPopup>(dlg.moreInfoBtn.gameObject);
				// The fortress reuses the BarracksMoreInfoPopup type, but its object is named
				// TrapMoreInfoPopup and its dismiss title reads DESTROY.
				Assert.Equal("TrapMoreInfoPopup", details.name);
				Assert.Equal("DESTROY", details.dismissTittleLabel.text);
				// Closed through OnClose directly, with a frame afterwards for the removal to take
				// effect before the dialog is used again.
				details.OnClose();
				PlayerLoop.Frame();

				dlg.trainNumInput.value = "12";
				Hashtable sent = CityJobTests.Sent("City:trainTroop", () => Assert.True(UICamera.Tap(dlg.trainBtn.gameObject)));
				Assert.Equal("trap_t1", sent["class"].ToString());
				Assert.Equal("12", sent["count"].ToString());
			});
		}
	}
}
