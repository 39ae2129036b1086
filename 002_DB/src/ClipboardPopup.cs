/*
 * Popup that takes a string from its Parameter in OnShow; the copy button puts that string on the
 * clipboard and closes, and the close button only closes.
 */
using UnityEngine;

public class ClipboardPopup : UI.Popup
{
	public class Parameter : UI.Popup.PopupParameter
	{
		public string str;
	}
	
	private string targetStr;
	
	public override void OnShow(UI.UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);
		
		if (orgParam != null) 
		{
			targetStr = (orgParam as ClipboardPopup.Parameter).str;
		}
	}

	public void OnCopyBtnClick()
	{
		Utils.SetClipboardText(targetStr);
		UI.UIManager.inst.ClosePopup(ID);
	}
	
	public void OnCloseBtnClick()
	{
		UI.UIManager.inst.ClosePopup(ID);
	}
}
