using System;
using System.Collections;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The seed city's buildings: a touch on a building opens its circle of buttons; the circle's
	// upgrade button opens the upgrade dialog and its build button asks the server to upgrade; the
	// barracks' train button opens the training dialog, which trains the chosen count; the
	// hospital's heal button opens the heal dialog, which heals the chosen wounded troops.
	[Collection("PlayerLoop")]
	public class CityJobTests : IClassFixture<GameServerFixture>
	{
		readonly GameServerFixture server;

		public CityJobTests(GameServerFixture server)
		{
			this.server = server;
		}

		/// <summary>Taps the building of that id, then the circle's button of that label.</summary>
		internal static void TapCircle(long buildingId, string button)
		{
			BuildingController bc = CitadelSystem.inst.GetBuildControllerFromBuildingItem(CityManager.inst.GetBuildingFromID(buildingId));
			Assert.True(UICamera.Tap(bc.gameObject));
			PlayerLoop.Frame();
			Assert.True(UICamera.Tap(CityTouchCircle.Instance.transform.Find(button).gameObject));
			PlayerLoop.Frame();
		}

		/// <summary>Runs the action and returns the parameters of the command it sends, as the server echoes them.</summary>
		internal static Hashtable Sent(string action, Action send)
		{
			Hashtable sent = null;
			Action<object> heard = payload => sent = payload as Hashtable;
			MessageHub.inst.GetPortByAction(action).AddEvent(heard);
			try
			{
				send();
				BootTests.Until(() => sent != null);
			}
			finally
			{
				MessageHub.inst.GetPortByAction(action).RemoveEvent(heard);
			}
			return sent;
		}

		[Fact]
		public void FarmsUpgradeDialogListsItsCostsAndBuildSendsTheUpgrade()
		{
			BootTests.InTheCity(server, () =>
			{
				TapCircle(2, "id_upgrade");
				BuildingConstruction dlg = UnityEngine.Object.FindObjectOfType<BuildingConstruction>();
				Assert.Equal("2", dlg.mTargetLevel.text);
				Assert.Equal("5,000/1,000", dlg.transform.Find("mFoodReqBtn(Clone)").GetComponent<ConstructionRequirementBtn>().mValue.text);
				Assert.True(dlg.mBuildBtn.isEnabled);

				Hashtable sent = Sent("City:upgradeObject", () => Assert.True(UICamera.Tap(dlg.mBuildBtn.gameObject)));
				Assert.Equal("2", sent["building_id"].ToString());
				Assert.False(dlg.gameObject.activeInHierarchy);
			});
		}

		[Fact]
		public void BarracksTrainsTheTypedCountOfItsHighestUnit()
		{
			BootTests.InTheCity(server, () =>
			{
				TapCircle(6, "id_train");
				TrainTroopDlg dlg = UnityEngine.Object.FindObjectOfType<TrainTroopDlg>();
				PlayerLoop.Run(0.1f);
				// The barracks' capacity (40) caps what the resources afford.
				Assert.Equal("40", dlg.trainNumInput.value);

				dlg.trainNumInput.value = "25";
				Assert.Equal("5K/2.5K", dlg.costResources.food.text);
				Hashtable sent = Sent("City:trainTroop", () => Assert.True(UICamera.Tap(dlg.trainBtn.gameObject)));
				Assert.Equal("infantry_t2", sent["class"].ToString());
				Assert.Equal("25", sent["count"].ToString());
			});
		}

		[Fact]
		public void HospitalHealsTheChosenCountOfTheWounded()
		{
			BootTests.InTheCity(server, () =>
			{
				TapCircle(7, "id_heal");
				HospitalHealDlg dlg = UnityEngine.Object.FindObjectOfType<HospitalHealDlg>();
				HealUnitRender row = dlg.grid.GetComponentInChildren<HealUnitRender>();
				// All 20 wounded are affordable, so all are chosen at first.
				Assert.Equal("20", dlg.actionPanel.selectedCount.text);

				row.progressBar.input.value = "12";
				Assert.Equal("12", dlg.actionPanel.selectedCount.text);
				Hashtable sent = Sent("City:healTroops", () => Assert.True(UICamera.Tap(dlg.actionPanel.normalBtn.gameObject)));
				Assert.Equal("12", ((Hashtable)sent["troops"])["infantry_t1"].ToString());
			});
		}
	}
}
