// Stand-in for NGUI's tweens: UITweener steps its factor each Update by the frame's real time over its
// duration (after its delay), forward or in reverse, and at the end of its run disables itself and
// executes onFinished. TweenAlpha, TweenPosition,
// TweenScale and TweenRotation tween a widget's or panel's alpha and the transform. Also
// UISpriteAnimation, which steps through an atlas's frames; atlases are blank placeholders with no
// frames, so a looping animation plays on and a one-shot one ends on its first update.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	static UITweener current;

	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted;
	float mStartTime;
	float mDuration;
	float mAmountPerDelta = 1000f;
	float mFactor;

	float amountPerDelta
	{
		get
		{
			if (mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}

	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}

	protected virtual void Start()
	{
		Update();
	}

	void Update()
	{
		// As NGUI's default, tweens run on real time, not scaled by Time.timeScale.
		float delta = Time.unscaledDeltaTime;
		float time = Time.realtimeSinceStartup;
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = time + delay;
		}
		if (time < mStartTime)
			return;
		mFactor += amountPerDelta * delta;
		if (duration == 0f || mFactor > 1f || mFactor < 0f)
		{
			mFactor = Mathf.Clamp01(mFactor);
			OnUpdate(mFactor);
			enabled = false;
			if (current == null)
			{
				current = this;
				try
				{
					// As in NGUI: the callbacks run on the list as it was, and stay on after it, even if
					// a callback cleared the list meanwhile; ones a callback added run next time.
					List<EventDelegate> finished = onFinished;
					onFinished = new List<EventDelegate>();
					EventDelegate.Execute(finished);
					foreach (EventDelegate ed in finished)
					{
						if (ed != null)
							EventDelegate.Add(onFinished, ed);
					}
				}
				finally
				{
					current = null;
				}
			}
		}
		else
		{
			OnUpdate(mFactor);
		}
	}

	/// <summary>Sets the tweened value at the factor (0 to 1), linearly, NGUI's default method.</summary>
	protected abstract void OnUpdate(float factor);

	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward)
			mAmountPerDelta = -mAmountPerDelta;
		enabled = true;
		Update();
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	public void SetOnFinished(EventDelegate.Callback del)
	{
		EventDelegate.Set(onFinished, del);
	}

	/// <summary>Gets or adds the tween on the object and starts it anew for the duration.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
			comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
		comp.enabled = true;
		return comp;
	}

	/// <summary>A tween with no duration jumps to its end at once.</summary>
	protected static T Finish<T>(T comp, float duration) where T : UITweener
	{
		if (duration <= 0f)
		{
			comp.OnUpdate(1f);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIRect mRect;

	float value
	{
		get
		{
			UIRect r = rect;
			return r != null ? r.alpha : 1f;
		}
		set
		{
			UIRect r = rect;
			if (r != null)
				r.alpha = value;
		}
	}

	UIRect rect
	{
		get
		{
			if (mRect == null)
				mRect = GetComponent<UIRect>() ?? GetComponentInChildren<UIRect>();
			return mRect;
		}
	}

	protected override void OnUpdate(float factor)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha, float delay = 0f)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		comp.delay = delay;
		return Finish(comp, duration);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	[SerializeField]
	bool worldSpace;

	Vector3 value
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set
		{
			if (worldSpace)
				transform.position = value;
			else
				transform.localPosition = value;
		}
	}

	protected override void OnUpdate(float factor)
	{
		value = from * (1f - factor) + to * factor;
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		return Begin(go, duration, pos, false);
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, bool worldSpace)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.worldSpace = worldSpace;
		comp.from = comp.value;
		comp.to = pos;
		return Finish(comp, duration);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	/// <summary>Has the UITable above reposition while the scale changes.</summary>
	public bool updateTable;

	UITable mTable;

	protected override void OnUpdate(float factor)
	{
		transform.localScale = from * (1f - factor) + to * factor;
		if (updateTable)
		{
			if (mTable == null)
			{
				mTable = GetComponentInParent<UITable>();
				if (mTable == null)
				{
					updateTable = false;
					return;
				}
			}
			mTable.repositionNow = true;
		}
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = go.transform.localScale;
		comp.to = scale;
		return Finish(comp, duration);
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor)
	{
		transform.localRotation = Quaternion.Euler(new Vector3(
			Mathf.Lerp(from.x, to.x, factor),
			Mathf.Lerp(from.y, to.y, factor),
			Mathf.Lerp(from.z, to.z, factor)));
	}
}

public class UISpriteAnimation : MonoBehaviour
{
	[SerializeField]
	protected bool mLoop = true;

	bool mActive = true;

	public bool isPlaying
	{
		get { return mActive; }
	}

	public void Play()
	{
		mActive = true;
	}

	public void ResetToBeginning()
	{
		mActive = true;
	}

	void Update()
	{
		// No frames to step through: a one-shot animation is over.
		if (mActive && !mLoop)
			mActive = false;
	}
}
