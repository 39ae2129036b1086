// Stand-in for the iTween animation library: the tweens the game starts (MoveTo, ValueTo, FadeTo),
// each a component on its target stepped on Update, with delay, easing, looping and the onupdate /
// oncomplete messages sent by name as the game expects. Written from the game's calls only.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only four of iTween's ease types exist here. Any other name given as a string falls through
	/// ParseEase to linear.
	/// </summary>
	public enum EaseType
	{
		linear,
		spring,
		easeInBack,
		easeOutBack
	}

	public enum LoopType
	{
		none,
		loop,
		pingPong
	}

	enum Kind
	{
		Move,
		Value,
		Fade
	}

	Kind kind;
	Hashtable args;
	float delay;
	float duration;
	float elapsed;
	bool reverse;
	EaseType ease;
	LoopType loop;
	bool local;
	Vector3 fromPosition;
	Vector3 toPosition;
	float fromValue;
	float toValue;

	/// <summary>Builds the argument table from name/value pairs; names are not case sensitive.</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[((string)args[i]).ToLowerInvariant()] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Move, args);
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Value, args);
	}

	public static void FadeTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Fade, args);
	}

	public static void Stop(GameObject target)
	{
		Stop(target, false);
	}

	public static void Stop(GameObject target, bool includechildren)
	{
		iTween[] tweens = includechildren ? target.GetComponentsInChildren<iTween>(true) : target.GetComponents<iTween>();
		foreach (iTween t in tweens)
			Destroy(t);
	}

	static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = args;
		t.delay = Number(args, "delay", 0f);
		t.duration = Number(args, "time", 1f);
		t.ease = ParseEase(args["easetype"]);
		t.loop = args["looptype"] is LoopType l ? l : LoopType.none;
		t.local = args["islocal"] is bool b && b;
		if (kind == Kind.Value)
		{
			t.fromValue = Number(args, "from", 0f);
			t.toValue = Number(args, "to", 0f);
		}
		else if (kind == Kind.Fade)
		{
			Renderer r = target.GetComponent<Renderer>();
			t.fromValue = r != null ? r.material.color.a : 1f;
			t.toValue = Number(args, "alpha", 0f);
		}
	}

	static float Number(Hashtable args, string key, float fallback)
	{
		object v = args[key];
		return v == null ? fallback : Convert.ToSingle(v);
	}

	static EaseType ParseEase(object value)
	{
		if (value is EaseType e)
			return e;
		if (value is string s)
		{
			foreach (EaseType candidate in Enum.GetValues(typeof(EaseType)))
			{
				if (string.Equals(candidate.ToString(), s, StringComparison.OrdinalIgnoreCase))
					return candidate;
			}
		}
		// An easetype that is missing or not among these four gives linear here. iTween itself
		// defaults to easeOutExpo.
		return EaseType.linear;
	}

	Vector3 Current
	{
		get { return local ? transform.localPosition : transform.position; }
		set
		{
			if (local)
				transform.localPosition = value;
			else
				transform.position = value;
		}
	}

	void Start()
	{
		if (kind != Kind.Move)
			return;
		fromPosition = Current;
		toPosition = args["position"] is Vector3 p ? p : fromPosition;
		if (args.ContainsKey("x"))
			toPosition.x = Number(args, "x", 0f);
		if (args.ContainsKey("y"))
			toPosition.y = Number(args, "y", 0f);
		if (args.ContainsKey("z"))
			toPosition.z = Number(args, "z", 0f);
	}

	void Update()
	{
		if (delay > 0f)
		{
			delay -= Time.deltaTime;
			return;
		}
		elapsed += Time.deltaTime;
		float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
		Apply(Ease(reverse ? 1f - t : t));
		if (t < 1f)
			return;
		if (loop == LoopType.none)
		{
			if (args["oncomplete"] is string method)
				gameObject.SendMessage(method, args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
			Destroy(this);
			return;
		}
		elapsed = 0f;
		if (loop == LoopType.pingPong)
			reverse = !reverse;
	}

	void Apply(float f)
	{
		switch (kind)
		{
			case Kind.Move:
				Current = fromPosition + (toPosition - fromPosition) * f;
				break;
			case Kind.Value:
				if (args["onupdate"] is string method)
					gameObject.SendMessage(method, fromValue + (toValue - fromValue) * f, SendMessageOptions.DontRequireReceiver);
				break;
			case Kind.Fade:
				Renderer r = GetComponent<Renderer>();
				if (r != null)
				{
					Color c = r.material.color;
					c.a = fromValue + (toValue - fromValue) * f;
					r.material.color = c;
				}
				break;
		}
	}

	// Eased progress: 0 at the start, 1 at the end; the back curves overshoot, the spring rings out.
	float Ease(float t)
	{
		const float back = 1.70158f;
		switch (ease)
		{
			case EaseType.easeInBack:
				return t * t * ((back + 1f) * t - back);
			case EaseType.easeOutBack:
				float u = t - 1f;
				return u * u * ((back + 1f) * u + back) + 1f;
			case EaseType.spring:
				return t >= 1f ? 1f : 1f - (float)(Math.Exp(-6.0 * t) * Math.Cos(12.0 * t));
			default:
				return t;
		}
	}
}
