/*
 * Builds the stubs/GameServer project with dotnet and runs it as a real process on a free loopback
 * port. The fixture waits for the server's first output line before any test runs, and kills the
 * process tree when it is dropped. Each NetTests instance points NetApi at the fixture's URL,
 * creates the RequestManager and UIManager objects, and initialises LoaderManager and MessageHub.
 * Tests then pump PlayerLoop frames until an answer arrives, and Dispose tears the managers down
 * and quits the loop.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The server stand-in (stubs/GameServer), built and started on a free 127.0.0.1 port.</summary>
	public class GameServerFixture : IDisposable
	{
		/// <summary>
		/// The running server, kept so Dispose can kill it.
		/// </summary>
		readonly Process process;

		public GameServerFixture() : this("player")
		{
		}

		/// <summary>The server stand-in with that seed (stubs/GameServer/data/SEED.json).</summary>
		protected GameServerFixture(string seed)
		{
			string output = Path.Combine(AppContext.BaseDirectory, "gameserver");
			// Node reuse and shared compilation are off, so no build server processes outlive the
			// build; stdout is not redirected, so nothing has to read it.
			Process build = Run("build \"" + Path.Combine(Repo.Root(), "stubs", "GameServer") + "\" --artifacts-path \"" + output + "\" -nologo -v q -nodeReuse:false -p:UseSharedCompilation=false", false);
			build.WaitForExit();
			// A failed build stops the fixture before any server starts.
			Assert.Equal(0, build.ExitCode);
			Port = FreePort();
			process = Run("\"" + Path.Combine(output, "bin", "GameServer", "debug", "GameServer.dll") + "\" " + Port + " --root \"" + Repo.Root() + "\" --seed " + seed, true);
			// Blocks until the server's first line, which must begin with the listening banner, so
			// tests start only once it is up.
			Assert.StartsWith("GameServer listening", process.StandardOutput.ReadLine());
			// Reads the rest of stdout on a background task so the server never stalls on a full
			// output pipe.
			System.Threading.Tasks.Task.Run(() => process.StandardOutput.ReadToEnd());
		}

		public int Port { get; private set; }

		public string Url
		{
			get { return "http://127.0.0.1:" + Port + "/api/"; }
		}

		public static int FreePort()
		{
			// Binding to port 0 lets the OS pick an unused loopback port; the probe stops at once
			// so the server can take that port.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		static Process Run(string args, bool readOutput)
		{
			// UseShellExecute must be false to redirect output; readOutput decides whether stdout
			// is captured.
			return Process.Start(new ProcessStartInfo("dotnet", args) { RedirectStandardOutput = readOutput, UseShellExecute = false });
		}

		public void Dispose()
		{
			// Kill(true) ends the whole process tree, and the wait makes sure it has exited before
			// the fixture is gone.
			process.Kill(true);
			process.WaitForExit();
		}
	}

	/// <summary>The server stand-in with the alliance seed (stubs/GameServer/data/alliance.json and its overlays):
	/// Aldric leads Iron Wolves, his city busy, marches out and coming, jobs running.</summary>
	public class AllianceSeedFixture : GameServerFixture
	{
		public AllianceSeedFixture() : base("alliance")
		{
		}
	}

	// A command goes HubPort → RequestManager → LoaderManager/LoaderHttp → the server stand-in, and
	// its answer comes back through MessageHub on the player loop.
	[Collection("PlayerLoop")]
	public class NetTests : IClassFixture<GameServerFixture>, IDisposable
	{
		readonly GameServerFixture server;

		public NetTests(GameServerFixture server)
		{
			this.server = server;
			// Persistent data goes under a temp folder shared by these tests.
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "net-tests");
			// The URL is stored before the managers start, so their requests go to this fixture's
			// server.
			Connect(server.Url);
			new GameObject("GameEngine").AddComponent<RequestManager>();
			new GameObject("UIManager").AddComponent<UI.UIManager>();
			LoaderManager.inst.Init();
			MessageHub.inst.Init();
		}

		static void Connect(string url)
		{
			PlayerPrefs.SetString(NetApi.ServerUrlField, url);
			// The tests rely on requests after this dispose going to the URL just stored.
			NetApi.inst.Dispose();
		}

		public void Dispose()
		{
			// Disposes the hub and loader in the reverse of the constructor's Init order, then
			// quits the player loop.
			MessageHub.inst.Dispose();
			LoaderManager.inst.Dispose();
			PlayerLoop.Quit();
		}

		/// <summary>Runs frames, a little real time apart, until the condition holds or 10 s pass.</summary>
		static void FramesUntil(Func<bool> done)
		{
			// Each pass runs one frame and sleeps 10 ms so the HTTP answer has real time to
			// arrive; at 10 s the loop just ends, and the test's asserts report the failure.
			Stopwatch watch = Stopwatch.StartNew();
			while (!done() && watch.Elapsed.TotalSeconds < 10)
			{
				PlayerLoop.Frame();
				System.Threading.Thread.Sleep(10);
			}
		}

		[Fact]
		public void RequestReachesTheServerAndComesBackToCallbackListenersAndClock()
		{
			Hashtable heard = null;
			bool ret = false;
			Hashtable answer = null;
			HubPort port = MessageHub.inst.GetPortByAction("City:upgradeObject");
			port.AddEvent(payload => heard = payload as Hashtable);
			// The local time is taken before sending. Zeroing the server clock first means the
			// range check passes only if the answer set it.
			long sent = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			NetServerTime.inst.SetServerTime(0);

			port.SendRequest(Utils.Hash("building_id", 7), (ok, payload) => { ret = ok; answer = payload as Hashtable; }, false);
			FramesUntil(() => answer != null);

			Assert.True(ret);
			Assert.Equal("7", answer["building_id"].ToString());
			// Listeners added with AddEvent get the very same Hashtable that the callback
			// received.
			Assert.Same(answer, heard);
			// The server clock may be up to 5 s behind or 60 s ahead of the local time taken
			// before the send.
			Assert.InRange(NetServerTime.inst.ServerTimestamp, sent - 5, sent + 60);
		}

		[Fact]
		public void RequestsSentTogetherAreAnsweredOneAfterAnotherInOrder()
		{
			System.Collections.Generic.List<string> answers = new System.Collections.Generic.List<string>();
			// Two actions are sent back to back, and the list records the order in which their
			// callbacks ran.
			MessageHub.inst.GetPortByAction("Player:setSetting").SendRequest(Utils.Hash("n", 1), (ok, p) => answers.Add("first"), false);
			MessageHub.inst.GetPortByAction("Player:setLanguage").SendRequest(Utils.Hash("n", 2), (ok, p) => answers.Add("second"), false);

			FramesUntil(() => answers.Count == 2);

			Assert.Equal(new[] { "first", "second" }, answers);
		}

		[Fact]
		public void LoaderRunsInTheBackgroundAndAnswersItsCallback()
		{
			object answer = null;
			// On failure the callback stores the string "failed", so the Hashtable cast below
			// throws instead of passing.
			MessageHub.inst.GetPortByAction("Alliance:loadAllianceList").SendLoader(Utils.Hash("page", 2), (ok, payload) => answer = ok ? payload : "failed");

			FramesUntil(() => answer != null);

			// The answer carries back the page that was sent.
			Assert.Equal("2", ((Hashtable)answer)["page"].ToString());
		}
	}
}
