// Stand-in for the native bridge of the maker's SDK (Funplus): the SDK answered its calls through a
// hidden object in the scene, on a later frame. Here a hidden "FunplusSDK" object holds the answers
// that the stand-ins post and hands each to its delegate on the next frame of the player loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Funplus
{
	internal class SdkCallbacks : MonoBehaviour
	{
		static SdkCallbacks host;

		readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

		/// <summary>Queues an answer; it runs in the Update of a later frame than the one that posted it.</summary>
		internal static void Post(Action answer)
		{
			if (host == null)
			{
				GameObject go = new GameObject("FunplusSDK");
				go.hideFlags = HideFlags.HideAndDontSave;
				UnityEngine.Object.DontDestroyOnLoad(go);
				host = go.AddComponent<SdkCallbacks>();
			}
			host.pending.Add(new KeyValuePair<int, Action>(Time.frameCount, answer));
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
}
