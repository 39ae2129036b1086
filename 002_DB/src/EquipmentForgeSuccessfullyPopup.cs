using UnityEngine;

/// <summary>
/// Popup shown when a forged piece of equipment is collected: its name and icon.
/// </summary>
public class EquipmentForgeSuccessfullyPopup : UI.Popup
{
	public class Parameter : UI.Popup.PopupParameter
	{
		public int equipmenID;
	}

	public UILabel equipmentName;
	public UITexture equipmentIcon;

	public override void OnShow(UI.UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		ConfigEquipmentMainInfo info = ConfigManager.inst.DB_EquipmentMain.GetData((orgParam as Parameter).equipmenID);
		equipmentName.text = info.LocName;
		BuilderFactory.Instance.Build(equipmentIcon, info.ImagePath);
	}

	public void OnCloseBtnClick()
	{
		UI.UIManager.inst.ClosePopup(ID);
	}
}
