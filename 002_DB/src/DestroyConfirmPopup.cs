using UI;
using UnityEngine;

/// <summary>
/// First step of demolishing a building: shows the building and the time a normal demolition
/// takes (half its build time), and offers a normal or an instant demolition; each closes the
/// popup and hands on to the caller's callback, which asks for the final confirmation.
/// </summary>
public class DestroyConfirmPopup : Popup
{
	public class Parameter : Popup.PopupParameter
	{
		public BuildingInfo info;
		public System.Action normalConfirm;
		public System.Action instanceConfirm;
	}

	public UILabel mTitle;
	public UILabel mLevel;
	public UILabel mTime;

	private Parameter param;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		param = orgParam as Parameter;
		mTitle.text = Utils.XLAT(param.info.Building_LOC_ID);
		mLevel.text = string.Format("LV. {0}[aaaaaa]/30", param.info.Building_Lvl);
		mTime.text = Utils.ConvertSecsToString(param.info.Build_Time / 2.0);
	}

	public void OnCloseBtnPressed()
	{
		UIManager.inst.ClosePopup(ID, null);
	}

	public void OnDestroyBtnPressed()
	{
		OnCloseBtnPressed();
		if (param.normalConfirm != null)
		{
			param.normalConfirm();
		}
	}

	public void OnInstantDestroyBtnPressed()
	{
		OnCloseBtnPressed();
		if (param.instanceConfirm != null)
		{
			param.instanceConfirm();
		}
	}
}
