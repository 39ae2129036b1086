// Stand-in for the server's side of the push connection: what a user posts to the server stand-in
// (POST /push) reaches the players connected to the service at that address. A background thread
// long-polls the server (GET /push/poll); the hidden "RtmServerPushes" object hands each push to every
// connected user of the service in the Update of the next frame, as the network delivered it.
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading;
using Rtm.Connection;
using UnityEngine;

namespace Rtm
{
	internal class ServerPushes : MonoBehaviour
	{
		readonly ConcurrentQueue<string> arrived = new ConcurrentQueue<string>();
		RtmService service;
		volatile bool stopped;

		/// <summary>Starts polling the server at the endpoint (host:port) for the service.</summary>
		internal static ServerPushes Start(string endpoint, RtmService service)
		{
			GameObject go = new GameObject("RtmServerPushes");
			go.hideFlags = HideFlags.HideAndDontSave;
			UnityEngine.Object.DontDestroyOnLoad(go);
			ServerPushes pushes = go.AddComponent<ServerPushes>();
			pushes.service = service;
			// What was posted before the connection is not for it: the count so far is taken now.
			int seen = -1;
			try
			{
				using (HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(2) })
					seen = (int)JsonNode.Parse(http.GetStringAsync("http://" + endpoint + "/push/poll?after=-1").Result)["count"];
			}
			catch (Exception)
			{
			}
			Thread poller = new Thread(() => pushes.Poll("http://" + endpoint + "/push/poll?after=", seen));
			poller.IsBackground = true;
			poller.Start();
			return pushes;
		}

		void Poll(string url, int seen)
		{
			using (HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
			{
				bool failing = false;
				while (!stopped)
				{
					try
					{
						JsonObject answer = JsonNode.Parse(http.GetStringAsync(url + seen).Result).AsObject();
						foreach (JsonNode push in answer["pushes"].AsArray())
							arrived.Enqueue((string)push);
						seen = (int)answer["count"];
						failing = false;
					}
					catch (Exception e)
					{
						// No server at that address (yet): said once, tried again a little later.
						if (!failing)
							Console.Error.WriteLine("[RTM] poll: " + e.Message);
						failing = true;
						Thread.Sleep(1000);
					}
				}
			}
		}

		void Update()
		{
			string body;
			while (arrived.TryDequeue(out body))
			{
				Debug.Log("[RTM] push from the server: " + body);
				service.SendToEveryone(new Msg(body));
			}
		}

		void OnDestroy()
		{
			stopped = true;
		}
	}
}
