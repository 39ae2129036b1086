/*
 * A popup that shows a title and a body text. OnShow copies both strings from a
 * CommonDetailDlg.Parameter into the two labels, and OnCloseHandler asks UIManager to close this
 * popup by its ID.
 */
using UnityEngine;
using UI;


public class CommonDetailDlg : Popup {
	public class Parameter : Popup.PopupParameter {
		public string title;
		public string detail;
	}

	public UILabel title;
	public UILabel detail;

	public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);

        // A parameter of another type makes the cast give null, and the next line then throws a
        // NullReferenceException.
        CommonDetailDlg.Parameter param = orgParam as CommonDetailDlg.Parameter;
        title.text = param.title;
        detail.text = param.detail;
	}

	public override void OnClose (UIControler.UIParameter orgParam)
	{
		base.OnClose (orgParam);
	}

	public void OnCloseHandler()
	{
		UIManager.inst.ClosePopup(ID, null);
	}
}
