/*
 * Runs hero tests against seeds other than the default one. HeroEggJobTests uses the seed that
 * HeroSeedFixture builds. HeroSeedJobTests uses AllianceSeedFixture, whose city already has a
 * research and a forge job under way. Each test enters the city with BootTests.InTheCity, taps
 * through the UI and checks the request that CityJobTests.Sent captures. Popups that depend on the
 * seed's answer are awaited with BootTests.Until.
 */
using System;
using System.Collections;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The server stand-in with the hero seed: the dragon still an egg in the lair, the lord's last level not yet shown.</summary>
	public class HeroSeedFixture : GameServerFixture
	{
		/// <summary>
		/// The seed is picked by the name passed to GameServerFixture's constructor.
		/// </summary>
		public HeroSeedFixture() : base("hero")
		{
		}
	}

	// The dragon's egg hatched from the lair's collect prompt and the new dragon named.
	[Collection("PlayerLoop")]
	public class HeroEggJobTests : IClassFixture<HeroSeedFixture>
	{
		readonly HeroSeedFixture server;

		public HeroEggJobTests(HeroSeedFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void LairsEggHatchesOnCollectAndTheNewDragonIsNamedOnceTheNameIsLongEnough()
		{
			BootTests.InTheCity(server, () =>
			{
				// No dragon data exists until the egg hatches.
				Assert.Null(PlayerData.inst.dragonData);
				// The collect prompt hangs under building 11's build controller, reached through
				// CitadelSystem rather than through a dialog.
				Transform prompt = CitadelSystem.inst.GetBuildControllerFromBuildingItem(CityManager.inst.GetBuildingFromID(11)).transform.Find("collectionroot/CollectionTrainUI(Clone)/button");
				Hashtable sent = CityJobTests.Sent("city:collectTroop", () => Assert.True(UICamera.Tap(prompt.gameObject)));
				BootTests.Until(() => UnityEngine.Object.FindObjectOfType<DragonNamePopup>() != null);
				DragonNamePopup popup = UnityEngine.Object.FindObjectOfType<DragonNamePopup>();
				// The name popup opens filled with Dragon. Two of 15 characters is too short, so
				// OK stays disabled until Smaug is typed.
				Assert.Equal("Dragon", popup.mCityNameInput.value);
				popup.mCityNameInput.value = "ab";
				Assert.Equal("2/15", popup.mCharsRemainingValue.text);
				Assert.False(popup.mOkBtn.isEnabled);
				popup.mCityNameInput.value = "Smaug";
				sent = CityJobTests.Sent("dragon:rename", () => Assert.True(UICamera.Tap(popup.mOkBtn.gameObject)));
				Assert.Equal("Smaug", sent["name"].ToString());
			});
		}

		[Fact]
		public void RestartWithTheDragonStillAnEggRunsWithoutExceptions()
		{
			BootTests.InTheCity(server, () =>
			{
				// Exceptions collects whatever is thrown while the restart runs. The restart marks
				// itself, steps one frame, quits the loop, loads the boot scene and waits until
				// the engine is ready again. None of these steps may throw while the dragon is
				// still an egg.
				Assert.Empty(BootJobTests.Exceptions(() =>
				{
					GameEngine.Instance.MarkRestartGame();
					PlayerLoop.Frame();
					PlayerLoop.Quit();
					UnityPlayer.Program.LoadBootScene();
					BootTests.Until(() => GameEngine.IsReady());
				}));
				// After the restart the game is back in city mode.
				Assert.Equal(GameEngine.GameMode.CityMode, GameEngine.Instance.CurrentGameMode);
			});
		}

		[Fact]
		public void LordsNewLevelShowsItsPowerTalentPointAndRewardAndIsRecordedAsNotified()
		{
			BootTests.InTheCity(server, () =>
			{
				// The level-up waits in the queue of popups behind the sign-in's.
				UnityEngine.Object.FindObjectOfType<SignPopup>().OnCloseButtonPressed();
				BootTests.Until(() => UnityEngine.Object.FindObjectOfType<LordLevelUp>() != null);
				LordLevelUp popup = UnityEngine.Object.FindObjectOfType<LordLevelUp>();
				// The popup reads level 2, with +20 power, one talent point and the speed-up item
				// as reward.
				Assert.Equal("LEVEL 2", popup.transform.Find("level").GetComponent<UILabel>().text);
				Assert.Equal("+20", popup.transform.Find("power").GetComponent<UILabel>().text);
				Assert.Equal("+1", popup.transform.Find("talentpoint").GetComponent<UILabel>().text);
				Assert.Equal("5-Minute Speed Up", popup.transform.Find("items0/name").GetComponent<UILabel>().text);
				// The seed's last notified level 1 becomes 2, as Hero:notifyLastLevel tells the server.
				Assert.Equal(2, DB.DBManager.inst.DB_Stats.Get("last_notify_level").count);
			});
		}
	}

	// The hero area's jobs that need a job running: the running research's speed-up and cancel, the
	// forge's collect.
	[Collection("PlayerLoop")]
	public class HeroSeedJobTests : IClassFixture<AllianceSeedFixture>
	{
		readonly AllianceSeedFixture server;

		public HeroSeedJobTests(AllianceSeedFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void RunningResearchIsSpedUpWithGoldForItsTimeLeftAndCancelledAfterTheQuestion()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(8, "id_research");
				PlayerLoop.Frame();
				ResearchBaseDlg dlg = UnityEngine.Object.FindObjectOfType<ResearchBaseDlg>();
				Assert.Equal("Construction Speed", dlg.researchingName.text);
				// About 50 minutes left: 50 gold, a gold a started minute.
				Assert.Equal("50", dlg.speedUpPrice.text);
				Hashtable sent = CityJobTests.Sent("City:speedUpByGold", () => Assert.True(UICamera.Tap(dlg.timerHUDUIItem.transform.Find("speedUpBt").gameObject)));
				Assert.Equal(71801, Convert.ToInt64(sent["job_id"]));
				// The speed-up sends the job id and the same 50 gold the label showed.
				Assert.Equal(50, Convert.ToInt32(sent["gold"]));

				Assert.True(UICamera.Tap(dlg.transform.Find("researchingUI/cancelBtn").gameObject));
				// Cancel opens the dialog's own question panel, mCancelBuildPopup, rather than a
				// separate popup.
				Assert.True(dlg.mCancelBuildPopup.activeSelf);
				Assert.StartsWith("Do you really want to cancel researching Construction Speed Lv.1?", dlg.concelPanelContent.text);
				// No keeps the research; yes cancels it.
				Assert.True(UICamera.Tap(dlg.mCancelBuildPopup.transform.Find("noBtn").gameObject));
				Assert.False(dlg.mCancelBuildPopup.activeSelf);
				Assert.True(UICamera.Tap(dlg.transform.Find("researchingUI/cancelBtn").gameObject));
				sent = CityJobTests.Sent("Research:cancelResearch", () => Assert.True(UICamera.Tap(dlg.mCancelBuildPopup.transform.Find("yesBtn").gameObject)));
				// The cancel sends the research id, not the job id used for the speed-up.
				Assert.Equal(8101, Convert.ToInt32(sent["research_id"]));
			});
		}

		[Fact]
		public void ForgesCollectPromptCollectsTheForgedPieceAndShowsIt()
		{
			BootTests.InTheCity(server, () =>
			{
				// The forge's prompt sits directly under the forge controller's CollectionTrainUI
				// clone, without the collectionroot that the lair's prompt uses.
				Transform prompt = CitadelSystem.inst.GetForge().transform.Find("CollectionTrainUI(Clone)/button");
				// The seed's answer names the forged piece.
				Hashtable answer = CityJobTests.Sent("Blacksmith:collect", () => Assert.True(UICamera.Tap(prompt.gameObject)));
				Assert.Equal(9003, Convert.ToInt32(answer["equip_id"]));
				BootTests.Until(() => UnityEngine.Object.FindObjectOfType<EquipmentForgeSuccessfullyPopup>() != null);
				EquipmentForgeSuccessfullyPopup popup = UnityEngine.Object.FindObjectOfType<EquipmentForgeSuccessfullyPopup>();
				Assert.Equal("Leather Boots", popup.equipmentName.text);
			});
		}
	}
}
