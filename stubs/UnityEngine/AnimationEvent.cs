// Stand-in for the Unity engine: AnimationEvent (a call that a clip makes at a time) and
// RuntimeAnimatorController (an Animator's states, each playing the clip of its name).
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationEvent
	{
		public string functionName { get; set; }

		public float time { get; set; }
	}

	public class RuntimeAnimatorController : Object
	{
		internal readonly List<AnimationClip> clips = new List<AnimationClip>();

		internal AnimationClip Find(string stateName)
		{
			return clips.Find(c => c.name == stateName);
		}
	}
}
