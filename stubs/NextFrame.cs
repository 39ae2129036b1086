// Shared by the stand-ins whose answers came later than the call (the maker's SDK bridge, the chat
// service's connection): a hidden object of each stand-in queues what it posts and hands each on in the
// Update of a later frame of the player loop than the one that posted it.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class NextFrame : MonoBehaviour
{
	static readonly Dictionary<string, NextFrame> hosts = new Dictionary<string, NextFrame>();

	readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

	/// <summary>Queues an answer on the hidden object of that name.</summary>
	internal static void Post(string host, Action answer)
	{
		NextFrame queue;
		if (!hosts.TryGetValue(host, out queue) || queue == null)
		{
			GameObject go = new GameObject(host);
			go.hideFlags = HideFlags.HideAndDontSave;
			UnityEngine.Object.DontDestroyOnLoad(go);
			queue = go.AddComponent<NextFrame>();
			hosts[host] = queue;
		}
		queue.pending.Add(new KeyValuePair<int, Action>(Time.frameCount, answer));
	}

	void Update()
	{
		int frame = Time.frameCount;
		List<KeyValuePair<int, Action>> due = pending.FindAll(p => p.Key < frame);
		pending.RemoveAll(p => p.Key < frame);
		// Each answer was a message of its own, so one that throws does not hold back the rest.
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
