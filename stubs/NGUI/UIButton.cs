// Stand-in for NGUI's UIButton (OnClick executes onClick with UIButton.current set, while isEnabled;
// pressing swaps its sprite as NGUI does), UIEventTrigger (OnPress executes its onPress or onRelease, OnClick its onClick) and
// UIToggle (value, groups in which one toggle is on, onChange). Touches reach them as NGUI's messages,
// through UICamera (see UICamera.Tap) or the object's SendMessage("OnClick").
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	enum State
	{
		Normal,
		Pressed,
		Disabled
	}

	public static UIButton current;

	/// <summary>The sprite shown while a pointer hovers; kept, as a touch screen has no hover.</summary>
	public string hoverSprite;
	public string pressedSprite;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField]
	string mNormalSprite;
	[SerializeField]
	bool mIsEnabled = true;

	State mState = State.Normal;
	UISprite mSprite;
	bool mInitDone;

	void Init()
	{
		mInitDone = true;
		mSprite = GetComponent<UISprite>();
		if (mSprite != null && string.IsNullOrEmpty(mNormalSprite))
			mNormalSprite = mSprite.spriteName;
	}

	/// <summary>Whether the button takes touches: enabled, its collider (if any) on, and not switched off.</summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled || !mIsEnabled)
				return false;
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set
		{
			if (isEnabled == value)
				return;
			mIsEnabled = value;
			Collider col = GetComponent<Collider>();
			if (col != null)
				col.enabled = value;
			SetState(value ? State.Normal : State.Disabled);
		}
	}

	public string normalSprite
	{
		get
		{
			if (!mInitDone)
				Init();
			return mNormalSprite;
		}
		set
		{
			if (!mInitDone)
				Init();
			mNormalSprite = value;
			if (mState == State.Normal)
				SetSprite(value);
		}
	}

	void OnEnable()
	{
		SetState(isEnabled ? State.Normal : State.Disabled);
	}

	void OnPress(bool isPressed)
	{
		if (isEnabled)
			SetState(isPressed ? State.Pressed : State.Normal);
	}

	void OnClick()
	{
		if (current == null && isEnabled)
		{
			current = this;
			try
			{
				EventDelegate.Execute(onClick);
			}
			finally
			{
				current = null;
			}
		}
	}

	void SetState(State state)
	{
		if (!mInitDone)
			Init();
		mState = state;
		// Without a pointer over the screen there is no hover; a disabled button keeps its sprite.
		if (state == State.Pressed)
			SetSprite(pressedSprite);
		else if (state == State.Normal)
			SetSprite(mNormalSprite);
	}

	void SetSprite(string sp)
	{
		if (mSprite != null && !string.IsNullOrEmpty(sp) && mSprite.spriteName != sp)
			mSprite.spriteName = sp;
	}
}

public class UIEventTrigger : MonoBehaviour
{
	public static UIEventTrigger current;

	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnPress(bool pressed)
	{
		Execute(pressed ? onPress : onRelease);
	}

	void OnClick()
	{
		Execute(onClick);
	}

	void Execute(List<EventDelegate> list)
	{
		if (current != null)
			return;
		current = this;
		try
		{
			EventDelegate.Execute(list);
		}
		finally
		{
			current = null;
		}
	}
}

public class UIToggle : MonoBehaviour
{
	static readonly List<UIToggle> list = new List<UIToggle>();

	/// <summary>Toggles of one group (not 0) are exclusive: turning one on turns the others off.</summary>
	public int group;
	[SerializeField]
	bool startsActive;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField]
	bool mIsActive = true;
	bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted)
				startsActive = value;
			// The toggle that is on in a group is only turned off by turning another one on.
			else if (group == 0 || value)
				Set(value);
		}
	}

	void OnEnable()
	{
		list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	void Start()
	{
		if (mStarted)
			return;
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive);
	}

	void OnClick()
	{
		if (enabled)
			value = !value;
	}

	public void Set(bool state)
	{
		if (!mStarted)
		{
			mIsActive = state;
			startsActive = state;
			return;
		}
		if (mIsActive == state)
			return;
		if (group != 0 && state)
		{
			foreach (UIToggle other in list.ToArray())
			{
				if (other != this && other.group == group)
					other.Set(false);
			}
		}
		mIsActive = state;
		// Kept as the starting state too, so that a copy made by Instantiate starts as this one is.
		startsActive = state;
		EventDelegate.Execute(onChange);
	}
}
