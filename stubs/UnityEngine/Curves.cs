// Stand-in for the Unity engine: animation curves (linear between keys) and the transform matrix.
using System;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time;
		public float value;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = { new Keyframe(0f, 0f), new Keyframe(1f, 1f) };

		public float Evaluate(float time)
		{
			if (keys.Length == 0)
				return 0f;
			if (time <= keys[0].time)
				return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				if (time <= keys[i].time)
				{
					Keyframe a = keys[i - 1];
					Keyframe b = keys[i];
					// Values are interpolated linearly and the tangents are ignored, unlike Unity,
					// which evaluates a Hermite curve.
					return b.time == a.time ? b.value : a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
				}
			}
			return keys[keys.Length - 1].value;
		}
	}

	public struct Matrix4x4
	{
		Vector3 t;
		Quaternion r;
		Vector3 s;

		public void SetTRS(Vector3 pos, Quaternion q, Vector3 scale)
		{
			t = pos;
			r = q;
			s = scale;
		}

		public Vector3 MultiplyVector(Vector3 vector)
		{
			return r * Vector3.Scale(s, vector);
		}
	}
}
