/*
 * Exercises the game's system behaviour from the city: a network failure and its retry, pause and
 * resume, the fatal error box and restart, the world mini map, hint arrows from building
 * requirements and quest links, the dragon level-up popup, server pushes and the back key. A
 * second class takes a new player under the fresh seed through the opening cinematic and the
 * tutorial's saved steps. Tests drive the player loop directly with PlayerLoop.Frame,
 * PlayerLoop.Run and Input.Feed, tap widgets with UICamera.Tap and capture outgoing requests with
 * CityJobTests.Sent. Exceptions collects the exception logs raised during an action, so a test can
 * assert that a path logs none.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The background jobs from the city: a request with no server shows the network error box, whose
	// "Try Again" resends it; pause and resume; the fatal error box's "Restart Game" restarts into the
	// city without exceptions.
	[Collection("PlayerLoop")]
	public class BootJobTests : IClassFixture<GameServerFixture>
	{
		readonly GameServerFixture server;

		public BootJobTests(GameServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// Stores the URL under NetApi.ServerUrlField and disposes NetApi.inst; the retry test
		/// relies on this to send its next request to the new address.
		/// </summary>
		static void Connect(string url)
		{
			PlayerPrefs.SetString(NetApi.ServerUrlField, url);
			NetApi.inst.Dispose();
		}

		/// <summary>The exceptions that the game logs while the action runs.</summary>
		internal static List<string> Exceptions(Action action)
		{
			List<string> thrown = new List<string>();
			// Only entries of LogType.Exception are kept, each with its message and stack joined.
			Application.LogCallback listen = (text, stack, type) => { if (type == LogType.Exception) thrown.Add(text + stack); };
			Application.logMessageReceived += listen;
			try
			{
				action();
			}
			finally
			{
				// The handler is removed in finally, so a failing action does not leave it
				// listening in later tests.
				Application.logMessageReceived -= listen;
			}
			return thrown;
		}

		[Fact]
		public void RequestWithNoServerShowsTheErrorBoxWhoseTryAgainResendsIt()
		{
			BootTests.InTheCity(server, () =>
			{
				Hashtable answer = null;
				// FreePort gives a port with nothing listening on it, so the request cannot
				// connect.
				Connect("http://127.0.0.1:" + GameServerFixture.FreePort() + "/api/");
				// The callback stores the payload, so answer stays null until a request is
				// answered.
				MessageHub.inst.GetPortByAction("City:upgradeObject").SendRequest(Utils.Hash("building_id", 7), (ok, payload) => answer = payload as Hashtable, false);
				NetErrorBlocker box = null;
				BootTests.Until(() => (box = UnityEngine.Object.FindObjectOfType<NetErrorBlocker>()) != null);
				Assert.Equal("Try Again", box.leftlabel.text);
				Assert.Null(answer);

				// Pointing back at the fixture before the tap on Try Again lets the resent request
				// succeed, and its answer is expected to carry building_id 7.
				Connect(server.Url);
				Assert.True(UICamera.Tap(box.yesButton.gameObject));
				BootTests.Until(() => answer != null);
				Assert.Equal("7", answer["building_id"].ToString());
				Assert.Null(UnityEngine.Object.FindObjectOfType<NetErrorBlocker>());
			});
		}

		[Fact]
		public void PauseAndResumeRunClean()
		{
			BootTests.InTheCity(server, () =>
			{
				// Pause and then resume, with a frame after each, must log no exception.
				Assert.Empty(Exceptions(() =>
				{
					GameEngine.Instance.gameObject.SendMessage("OnApplicationPause", true);
					PlayerLoop.Frame();
					GameEngine.Instance.gameObject.SendMessage("OnApplicationPause", false);
					PlayerLoop.Frame();
				}));
				// No CommonBlocker means that no fatal error box came up.
				Assert.Null(UnityEngine.Object.FindObjectOfType<CommonBlocker>());
			});
		}

		[Fact]
		public void FatalErrorBoxRestartsIntoTheCityWithoutExceptions()
		{
			BootTests.InTheCity(server, () =>
			{
				// Raises the fatal error box with a made-up message and stack.
				GameEngine.Instance.HandleException("test", "at nowhere");
				CommonBlocker box = UnityEngine.Object.FindObjectOfType<CommonBlocker>();
				List<string> thrown = Exceptions(() =>
				{
					Assert.True(UICamera.Tap(box.transform.Find("Confirmation_Button").gameObject));
					// Right after the tap the game is torn down and no longer ready.
					Assert.False(GameEngine.IsReady());
					// The player reloads the boot scene, as Application.LoadLevel asked.
					PlayerLoop.Frame();
					// Quit ends the current scene before the boot scene is built again, as the
					// player host does when a level load is asked for.
					PlayerLoop.Quit();
					UnityPlayer.Program.LoadBootScene();
					// The wait covers the whole boot, so any exception logged along the way fails
					// the test.
					BootTests.Until(() => GameEngine.IsReady());
				});
				Assert.Empty(thrown);
				Assert.Equal(GameEngine.GameMode.CityMode, GameEngine.Instance.CurrentGameMode);
			});
		}

		[Fact]
		public void AnUnhandledNullReferenceShowsTheFatalErrorBox()
		{
			BootTests.InTheCity(server, () =>
			{
				Exception thrown = null;
				try
				{
					string none = null;
					// A real NullReferenceException is thrown and caught, so the handler receives
					// one with a stack trace.
					none.Trim();
				}
				catch (Exception e)
				{
					thrown = e;
				}
				// The handler is called directly with the caught exception; false marks it as not
				// terminating the runtime.
				GameEngine.Instance.OnHandleUnresolvedException(null, new UnhandledExceptionEventArgs(thrown, false));
				CommonBlocker box = UnityEngine.Object.FindObjectOfType<CommonBlocker>();
				Assert.NotNull(box);
				Assert.Equal("Fatal Error", box.transform.Find("title").GetComponent<UILabel>().text);
			});
		}

		[Fact]
		public void WorldButtonOpensTheMiniMapAtTheCitysKingdomAndItsKingdomButtonClosesIt()
		{
			BootTests.InTheCity(server, () =>
			{
				PublicHUD hud = UI.UIManager.inst.publicHUD;
				Assert.True(UICamera.Tap(hud.mKingdomBtn));
				BootTests.Until(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode && !UI.UIManager.inst.cloud.gameObject.activeSelf);
				// The World button swaps the kingdom map for the mini map; the map object is
				// deactivated, not destroyed.
				Assert.True(UICamera.Tap(hud.WorldButton.gameObject));
				PlayerLoop.Frame();
				Assert.NotNull(MiniMapSystem.Instance);
				Assert.True(hud.partMiniMap.activeSelf);
				Assert.False(PVPSystem.inst.Map.gameObject.activeSelf);

				Assert.True(UICamera.Tap(hud.KingdomButton.gameObject));
				PlayerLoop.Frame();
				// Leaving the mini map clears MiniMapSystem.Instance, and the kingdom part and the
				// map are active again.
				Assert.Null(MiniMapSystem.Instance);
				Assert.True(hud.partKingdom.activeSelf);
				Assert.True(PVPSystem.inst.Map.gameObject.activeSelf);
			});
		}

		[Fact]
		public void GoToOnAnUnmetBuildingRequirementPointsTheHintAtThatBuilding()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(1, "id_upgrade");
				BuildingConstruction dlg = UnityEngine.Object.FindObjectOfType<BuildingConstruction>();
				// The requirement row is a cloned prefab, which is why (Clone) is in the path.
				Assert.True(UICamera.Tap(dlg.transform.Find("mBuildingReqBtn(Clone)/mGetMoreBtn").gameObject));
				PlayerLoop.Run(1f);
				HintPrefab hint = UnityEngine.Object.FindObjectOfType<HintPrefab>();
				// The hint is found under the building that the unmet requirement names.
				Assert.Equal("farm", hint.GetComponentInParent<BuildingController>().mBuildingItem.mType);
				Assert.True(hint.modes[0].activeSelf);
			});
		}

		[Fact]
		public void QuestLinksPointAtTheStrongholdToUpgradeAndTheBarracksToTrain()
		{
			BootTests.InTheCity(server, () =>
			{
				// Turns a quest id into its link parameter: the quest's LinkHudId, then that
				// entry's Param, which LinkerHub.Distribute acts on.
				Func<int, string> link = id => ConfigManager.inst.DB_QuestLinkHud.GetQuestLinkHudInfo(ConfigManager.inst.DB_Quest.GetData(id).LinkHudId).Param;
				LinkerHub.Instance.Distribute(link(3001));
				PlayerLoop.Run(1f);
				HintPrefab hint = UnityEngine.Object.FindObjectOfType<HintPrefab>();
				// The hint for quest 3001 is parented directly under the stronghold and shows
				// modes[1].
				Assert.Same(CitadelSystem.inst.MStronghold.transform, hint.transform.parent);
				Assert.True(hint.modes[1].activeSelf);

				LinkerHub.Instance.Distribute(link(3002));
				PlayerLoop.Run(1f);
				// Quest 3002 moves the hint to the barracks, with parameter 1.
				Assert.Equal("barracks", hint.GetComponentInParent<BuildingController>().mBuildingItem.mType);
				Assert.Equal(1, hint.Para);
			});
		}

		[Fact]
		public void DragonAboveItsLastNotifiedLevelOpensTheLevelUpPopupWhichClaimsIt()
		{
			BootTests.InTheCity(server, () =>
			{
				Hashtable dragon = new Hashtable { { "uid", PlayerData.inst.uid }, { "level", 2 } };
				// The dragon row is pushed into the local DB with the server time times 1000, cast
				// to long first so that it cannot overflow int.
				DB.DBManager.inst.ReciveDatas(new Hashtable { { "set", new Hashtable { { "user_dragon", new ArrayList { dragon } } } } }, (long)NetServerTime.inst.ServerTimestamp * 1000);
				// Opening the popup sends the claim for level 2 at once, before the popup itself
				// is shown.
				Hashtable sent = CityJobTests.Sent(PortType.DRAGON_CLAIM_LEVELUP, () => CitadelSystem.inst.OpenDragonLevelUpPopUp());
				Assert.Equal("2", sent["level"].ToString());
				// It waits behind the sign-in popup, which goes first, and shows once that closes.
				Assert.Null(UnityEngine.Object.FindObjectOfType<DragonLevelUpPopup>());
				Assert.True(UICamera.Tap(UnityEngine.Object.FindObjectOfType<SignPopup>().transform.Find("CloseButton").gameObject));
				PlayerLoop.Frame();
				Assert.NotNull(UnityEngine.Object.FindObjectOfType<DragonLevelUpPopup>());
				// The shown level is recorded as notified, so its button closes it and opens no other.
				Assert.True(UICamera.Tap(UnityEngine.Object.FindObjectOfType<DragonLevelUpPopup>().transform.Find("closeButton").gameObject));
				PlayerLoop.Frame();
				Assert.Null(UnityEngine.Object.FindObjectOfType<DragonLevelUpPopup>());
			});
		}

		[Fact]
		public void PostedPushesReachTheirHandlersAHealingToastTheVipLostAndThePaymentSuccessPopups()
		{
			BootTests.InTheCity(server, () =>
			{
				// Posts the JSON body to the fixture's /push endpoint as a server push would
				// arrive; EnsureSuccessStatusCode fails the test if the post is refused.
				Action<string> push = body => new System.Net.Http.HttpClient().PostAsync("http://127.0.0.1:" + server.Port + "/push", new System.Net.Http.StringContent(body)).Result.EnsureSuccessStatusCode();
				push("{\"cmd\":\"job_complete\",\"payload\":{\"event_type\":34}}");
				StandardToast toast = null;
				BootTests.Until(() => (toast = UnityEngine.Object.FindObjectOfType<StandardToast>()) != null);
				Assert.Equal("Healing complete", toast.title.text);

				// The popups are closed before each new push, so FindObjectOfType finds the new
				// push's window and not one left from the last push.
				UI.UIManager.inst.CloseAllPopup(null);
				push("{\"cmd\":\"job_complete\",\"payload\":{\"event_type\":39}}");
				VIPLosePopup lost = null;
				BootTests.Until(() => (lost = UnityEngine.Object.FindObjectOfType<VIPLosePopup>()) != null);
				Assert.Equal("1", lost.levelLabe.text);
				Assert.Equal("Construction Speed", lost.entriesGrid.GetComponentInChildren<VIPEntryRender>().descriptionLabel.text);

				// The payment service's push of a bought package: the success popup with its gold, closed by its button.
				UI.UIManager.inst.CloseAllPopup(null);
				push("{\"cmd\":\"payment_success\",\"payload\":{\"package_id\":\"package_builder_1\",\"group_id\":\"group_builder\"}}");
				IAPBuySuccessPopup bought = null;
				BootTests.Until(() => (bought = UnityEngine.Object.FindObjectOfType<IAPBuySuccessPopup>()) != null);
				// The gold count is shown with a thousands separator.
				Assert.Equal("Gold +1,000", bought.m_GoldCount.text);
				Assert.True(UICamera.Tap(CityBuildingInfoJobTests.Child(bought, "closeBtn")));
				PlayerLoop.Frame();
				Assert.Null(UnityEngine.Object.FindObjectOfType<IAPBuySuccessPopup>());
			});
		}

		[Fact]
		public void BackKeyClosesTheTopPopupThenAsksToQuitAndExitQuits()
		{
			BootTests.InTheCity(server, () =>
			{
				// One frame with Escape held and one with no input make a single press of the back
				// key.
				Action back = () =>
				{
					Input.Feed(null, new[] { KeyCode.Escape });
					PlayerLoop.Frame();
					Input.Feed(null, null);
					PlayerLoop.Frame();
				};
				bool quit = false;
				// The back key is counted only on Android, and quitting is caught in quitHandler;
				// the finally block puts both back.
				Application.platform = RuntimePlatform.Android;
				Application.quitHandler = () => quit = true;
				try
				{
					UI.UIManager.inst.CloseAllPopup(null);
					// The wait over a request still out takes the back key until its answer.
					BootTests.Until(() => !UI.UIManager.inst.HasSystemBlocker);
					UI.UIManager.inst.OpenPopup("SingleButtonPopup", new SingleButtonPopup.Parameter());
					// The first press closes the open popup; the second, with no popup open, asks
					// whether to leave.
					back();
					Assert.Null(UnityEngine.Object.FindObjectOfType<SingleButtonPopup>());
					back();
					DoubleButtonPopup ask = UnityEngine.Object.FindObjectOfType<DoubleButtonPopup>();
					Assert.Equal("Do you want to leave the game?", ask.transform.Find("LB_description").GetComponent<UILabel>().text);
					// The right button is the exit, which must reach quitHandler.
					Assert.True(UICamera.Tap(ask.transform.Find("BTN_rightButton").gameObject));
					Assert.True(quit);
				}
				finally
				{
					Application.platform = RuntimePlatform.LinuxPlayer;
					Application.quitHandler = null;
				}
			});
		}
	}

	public class FreshSeedFixture : GameServerFixture
	{
		public FreshSeedFixture() : base("fresh")
		{
		}
	}

	// A new player: the opening cinematic, then the beginner tutorial's steps, each tap ending one and
	// saving the tutorial's progress on the server.
	[Collection("PlayerLoop")]
	public class TutorialJobTests : IClassFixture<FreshSeedFixture>
	{
		readonly FreshSeedFixture server;

		public TutorialJobTests(FreshSeedFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// The tutorial field is base64, and decoding it gives the saved progress as JSON text.
		/// </summary>
		static string Saved(Hashtable sent)
		{
			return System.Text.Encoding.Default.GetString(Convert.FromBase64String(sent["tutorial"].ToString()));
		}

		[Fact]
		public void NewPlayerSeesTheOpeningCinematicThenTheTutorialsStepsWhichSaveTheirProgress()
		{
			// With this flag deleted the boot shows the opening cinematic again, and the flag is
			// set to 1 once the cinematic has been seen.
			PlayerPrefs.DeleteKey("openingcinematic");
			BootTests.InTheCity(server, () =>
			{
				Assert.Equal(1, PlayerPrefs.GetInt("openingcinematic"));
				TutorialDialog dialog = UnityEngine.Object.FindObjectOfType<TutorialDialog>();
				Func<string> said = () => dialog.npcGroup.GetComponentInChildren<TalkMode>().content.text;
				Assert.True(TutorialManager.Instance.IsRunning);
				Assert.Contains("Welcome, my lord!", said());
				// The city takes no touch while the tutorial runs.
				Assert.False(UICamera.Tap(UI.UIManager.inst.publicHUD.mAllianceBtn));

				Hashtable sent = CityJobTests.Sent("Player:setTutorial", () =>
				{
					Assert.True(UICamera.Tap(dialog.npcGroup));
					// A second tap while the step fades out is not taken.
					Assert.False(UICamera.Tap(dialog.npcGroup));
				});
				// The first step saves progress that points at the stronghold step.
				Assert.Equal("{\"currentProcess\":{\"beginner\":\"Tutorial_stronghold.1\"}}", Saved(sent));
				PlayerLoop.Run(0.5f);
				Assert.Contains("The stronghold", said());

				sent = CityJobTests.Sent("Player:setTutorial", () => Assert.True(UICamera.Tap(dialog.npcGroup)));
				// The last step saves the value finished, after which the tutorial stops running.
				Assert.Equal("{\"currentProcess\":{\"beginner\":\"finished\"}}", Saved(sent));
				PlayerLoop.Run(0.5f);
				Assert.False(TutorialManager.Instance.IsRunning);
				// With one farm and the first quests to do, the kingdom map stays shut and says why.
				Assert.True(UICamera.Tap(UI.UIManager.inst.publicHUD.mKingdomBtn));
				// The toast gives the reason, and the game stays in city mode.
				Assert.StartsWith("Build a second farm", UI.UIManager.inst.toast.label.text);
				Assert.Equal(GameEngine.GameMode.CityMode, GameEngine.Instance.CurrentGameMode);
			});
		}
	}
}
