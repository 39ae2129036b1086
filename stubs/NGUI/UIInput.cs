// Stand-in for NGUI's UIInput: a text field with its value (kept in a serialized field, shown on its
// label, or the default text while empty), onChange, onValidate (applied to each character of a new
// value, as NGUI does), onSubmit, selection and savedAs (the value kept in PlayerPrefs). There is no
// keyboard: a host types by setting value and calling Submit() (Return fed through Input while the
// field is selected submits too). UIInputOnGUI is the helper that feeds the field from the engine's GUI
// events in NGUI.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public delegate char OnValidate(string text, int charIndex, char addedChar);

	public static UIInput current;
	static UIInput selection;

	public UILabel label;
	public string savedAs;
	public OnValidate onValidate;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField]
	protected string mValue = "";
	[SerializeField]
	protected string mDefaultText = "";

	bool mDoInit = true;

	public string defaultText
	{
		get
		{
			if (mDoInit)
				Init();
			return mDefaultText;
		}
		set
		{
			if (mDoInit)
				Init();
			mDefaultText = value ?? "";
			UpdateLabel();
		}
	}

	public string value
	{
		get
		{
			if (mDoInit)
				Init();
			return mValue;
		}
		set
		{
			if (mDoInit)
				Init();
			value = Validate(value);
			if (mValue == value)
				return;
			mValue = value;
			UpdateLabel();
			ExecuteOnChange();
		}
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (!value)
			{
				if (isSelected)
					UICamera.selectedObject = null;
			}
			else
			{
				UICamera.selectedObject = gameObject;
			}
		}
	}

	void Init()
	{
		mDoInit = false;
		if (label == null)
			label = GetComponentInChildren<UILabel>();
		if (!string.IsNullOrEmpty(savedAs) && PlayerPrefs.HasKey(savedAs))
			mValue = PlayerPrefs.GetString(savedAs);
		UpdateLabel();
	}

	protected virtual void Start()
	{
		if (mDoInit)
			Init();
	}

	protected virtual void OnSelect(bool isSelected)
	{
		if (mDoInit)
			Init();
		if (isSelected)
		{
			selection = this;
		}
		else if (selection == this)
		{
			SaveToPlayerPrefs(mValue);
			selection = null;
		}
		UpdateLabel();
	}

	/// <summary>While selected, Return (fed to Input by the host) submits the value.</summary>
	protected virtual void Update()
	{
		if (isSelected && Input.GetKeyDown(KeyCode.Return))
			Submit();
	}

	/// <summary>Each character passes onValidate, which may change it or drop it (by returning 0).</summary>
	string Validate(string val)
	{
		if (string.IsNullOrEmpty(val))
			return "";
		if (onValidate == null)
			return val;
		System.Text.StringBuilder sb = new System.Text.StringBuilder(val.Length);
		foreach (char ch in val)
		{
			char c = onValidate(sb.ToString(), sb.Length, ch);
			if (c != 0)
				sb.Append(c);
		}
		return sb.ToString();
	}

	public void Submit()
	{
		if (!NGUITools.GetActive(this))
			return;
		if (current == null)
		{
			current = this;
			try
			{
				EventDelegate.Execute(onSubmit);
			}
			finally
			{
				current = null;
			}
		}
		SaveToPlayerPrefs(mValue);
	}

	void SaveToPlayerPrefs(string val)
	{
		if (!string.IsNullOrEmpty(savedAs))
			PlayerPrefs.SetString(savedAs, val);
	}

	void UpdateLabel()
	{
		if (label != null)
			label.text = string.IsNullOrEmpty(mValue) && !isSelected ? mDefaultText : mValue;
	}

	void ExecuteOnChange()
	{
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

[RequireComponent(typeof(UIInput))]
public class UIInputOnGUI : MonoBehaviour
{
}
