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

		static void Connect(string url)
		{
			PlayerPrefs.SetString(NetApi.ServerUrlField, url);
			NetApi.inst.Dispose();
		}

		/// <summary>The exceptions that the game logs while the action runs.</summary>
		static List<string> Exceptions(Action action)
		{
			List<string> thrown = new List<string>();
			Application.LogCallback listen = (text, stack, type) => { if (type == LogType.Exception) thrown.Add(text + stack); };
			Application.logMessageReceived += listen;
			try
			{
				action();
			}
			finally
			{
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
				Connect("http://127.0.0.1:" + GameServerFixture.FreePort() + "/api/");
				MessageHub.inst.GetPortByAction("City:upgradeObject").SendRequest(Utils.Hash("building_id", 7), (ok, payload) => answer = payload as Hashtable, false);
				NetErrorBlocker box = null;
				BootTests.Until(() => (box = UnityEngine.Object.FindObjectOfType<NetErrorBlocker>()) != null);
				Assert.Equal("Try Again", box.leftlabel.text);
				Assert.Null(answer);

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
				Assert.Empty(Exceptions(() =>
				{
					GameEngine.Instance.gameObject.SendMessage("OnApplicationPause", true);
					PlayerLoop.Frame();
					GameEngine.Instance.gameObject.SendMessage("OnApplicationPause", false);
					PlayerLoop.Frame();
				}));
				Assert.Null(UnityEngine.Object.FindObjectOfType<CommonBlocker>());
			});
		}

		[Fact]
		public void FatalErrorBoxRestartsIntoTheCityWithoutExceptions()
		{
			BootTests.InTheCity(server, () =>
			{
				GameEngine.Instance.HandleException("test", "at nowhere");
				CommonBlocker box = UnityEngine.Object.FindObjectOfType<CommonBlocker>();
				List<string> thrown = Exceptions(() =>
				{
					Assert.True(UICamera.Tap(box.transform.Find("Confirmation_Button").gameObject));
					Assert.False(GameEngine.IsReady());
					// The player reloads the boot scene, as Application.LoadLevel asked.
					PlayerLoop.Frame();
					PlayerLoop.Quit();
					UnityPlayer.Program.LoadBootScene();
					BootTests.Until(() => GameEngine.IsReady());
				});
				Assert.Empty(thrown);
				Assert.Equal(GameEngine.GameMode.CityMode, GameEngine.Instance.CurrentGameMode);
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
				Assert.True(UICamera.Tap(hud.WorldButton.gameObject));
				PlayerLoop.Frame();
				Assert.NotNull(MiniMapSystem.Instance);
				Assert.True(hud.partMiniMap.activeSelf);
				Assert.False(PVPSystem.inst.Map.gameObject.activeSelf);

				Assert.True(UICamera.Tap(hud.KingdomButton.gameObject));
				PlayerLoop.Frame();
				Assert.Null(MiniMapSystem.Instance);
				Assert.True(hud.partKingdom.activeSelf);
				Assert.True(PVPSystem.inst.Map.gameObject.activeSelf);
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

		static string Saved(Hashtable sent)
		{
			return System.Text.Encoding.Default.GetString(Convert.FromBase64String(sent["tutorial"].ToString()));
		}

		[Fact]
		public void NewPlayerSeesTheOpeningCinematicThenTheTutorialsStepsWhichSaveTheirProgress()
		{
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
				Assert.Equal("{\"currentProcess\":{\"beginner\":\"Tutorial_stronghold.1\"}}", Saved(sent));
				PlayerLoop.Run(0.5f);
				Assert.Contains("The stronghold", said());

				sent = CityJobTests.Sent("Player:setTutorial", () => Assert.True(UICamera.Tap(dialog.npcGroup)));
				Assert.Equal("{\"currentProcess\":{\"beginner\":\"finished\"}}", Saved(sent));
				PlayerLoop.Run(0.5f);
				Assert.False(TutorialManager.Instance.IsRunning);
				Assert.True(UICamera.Tap(UI.UIManager.inst.publicHUD.mAllianceBtn));
			});
		}
	}
}
