using UnityEngine;
using UI;

/// <summary>
/// Shows a help text; the caller names it by its localization term.
/// </summary>
public class HelpPopup : Popup
{
	public class Parameter : Popup.PopupParameter
	{
		/// <summary>
		/// The localization term of the help text, e.g. "help_dragon_skill".
		/// </summary>
		public string id;
	}

	public UILabel content;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		Parameter parameter = orgParam as Parameter;
		content.text = Utils.XLAT(parameter.id);
	}

	public void OnCloseBtnPressed()
	{
		UIManager.inst.ClosePopup(ID, null);
	}
}
