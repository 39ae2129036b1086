// Stand-in for the network side of the chat service client (Rtm): the client's answers and pushes
// came from its connection, later than the call. Here a hidden "RtmClient" object holds what the
// in-process service posts and hands each on in the Update of the next frame of the player loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rtm
{
	internal class RtmCallbacks : MonoBehaviour
	{
		static RtmCallbacks host;

		readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

		/// <summary>Queues a delivery; it runs in the Update of a later frame than the one that posted it.</summary>
		internal static void Post(Action delivery)
		{
			if (host == null)
			{
				GameObject go = new GameObject("RtmClient");
				go.hideFlags = HideFlags.HideAndDontSave;
				UnityEngine.Object.DontDestroyOnLoad(go);
				host = go.AddComponent<RtmCallbacks>();
			}
			host.pending.Add(new KeyValuePair<int, Action>(Time.frameCount, delivery));
		}

		void Update()
		{
			int frame = Time.frameCount;
			List<KeyValuePair<int, Action>> due = pending.FindAll(p => p.Key < frame);
			pending.RemoveAll(p => p.Key < frame);
			// Each delivery came apart from the others, so one that throws does not hold back the rest.
			foreach (KeyValuePair<int, Action> p in due)
			{
				try
				{
					p.Value();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
