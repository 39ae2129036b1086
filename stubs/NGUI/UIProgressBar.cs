// Stand-in for NGUI's UIProgressBar and UISlider: a value from 0 to 1 (kept in a serialized field) that
// runs onChange when it changes, with the foreground widget that shows it and the slider's
// onDragFinished, called when a press on the slider ends.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public delegate void OnDragFinished();

	static UIProgressBar current;

	public OnDragFinished onDragFinished;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField]
	protected UIWidget mFG;
	[SerializeField]
	protected float mValue = 1f;

	public UIWidget foregroundWidget
	{
		get { return mFG; }
		set { mFG = value; }
	}

	public float value
	{
		get { return mValue; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue == val)
				return;
			mValue = val;
			if (current == null)
			{
				current = this;
				try
				{
					EventDelegate.Execute(onChange);
				}
				finally
				{
					current = null;
				}
			}
		}
	}
}

public class UISlider : UIProgressBar
{
	void OnPress(bool pressed)
	{
		if (!pressed && onDragFinished != null)
			onDragFinished();
	}
}
