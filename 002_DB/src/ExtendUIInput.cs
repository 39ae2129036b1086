using UnityEngine;

public class ExtendUIInput : UIInput
{

	/// <summary>
	/// Keyboard area change delegate.
	/// </summary>
	public delegate void KeyboardAreaChange(Rect area);

	/// <summary>
	/// Occurs when on keyboard area change.
	/// </summary>
	public event KeyboardAreaChange OnKeayboardAreaChange;

	/// <summary>
	/// On extend user interface input deselect.
	/// </summary>
	public delegate void OnExtendUIInputDeselect();
	public event OnExtendUIInputDeselect OnExtendUIInputDeselectEvent;
	
	/// <summary>
	/// Armed on every select and deselect, and cleared after the first reported change. Each
	/// selection therefore reports at most one keyboard area change.
	/// </summary>
	bool beginCheckingKeyboardArea=false;
	Rect currentKeyboardArea = new Rect(0,0,0,0);

	protected override void OnSelect (bool isSelected)
	{
		base.OnSelect(isSelected);
		
		beginCheckingKeyboardArea=true;
		
		if (!isSelected)
		{
			if(OnExtendUIInputDeselectEvent!=null)
			{
				OnExtendUIInputDeselectEvent();
			}
		}
	}
	
	protected override void Update ()
	{
		base.Update();

		if (beginCheckingKeyboardArea && OnKeayboardAreaChange!=null)
		{
			// Compares with the last area reported, which starts as a zero rect. Nothing is
			// checked while no listener is attached.
			if(TouchScreenKeyboard.area != currentKeyboardArea)
			{
				beginCheckingKeyboardArea=false;
				currentKeyboardArea=TouchScreenKeyboard.area;
				OnKeayboardAreaChange(currentKeyboardArea);
			}
		}
	}
}
