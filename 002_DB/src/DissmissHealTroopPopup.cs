using UnityEngine;
using UI;

/// <summary>
/// Dismisses wounded troops of one type from the hospital. The slider picks how many, from none to
/// all of the type's wounded (all at first); Dismiss sends the request and closes on success.
/// </summary>
public class DissmissHealTroopPopup : Popup
{
	public UILabel nameLabel;
	public UISlider countSlider;
	public UILabel countLabel;

	HealTroopInfo info;
	int dismissCount;

	public void Init(HealTroopInfo info)
	{
		this.info = info;
		Unit_StatisticsInfo unit = ConfigManager.inst.DB_Unit_Statistics.GetData(info.ID);
		nameLabel.text = Utils.XLAT(unit.Troop_Name_LOC_ID);
		countSlider.value = 1f;
		OnSliderValueChange();
	}

	public void OnSliderValueChange()
	{
		dismissCount = Mathf.RoundToInt(info.total * countSlider.value);
		countLabel.text = dismissCount.ToString();
	}

	public void OnDismiss()
	{
		if (dismissCount <= 0)
		{
			return;
		}
		MessageHub.inst.GetPortByAction(PortType.CITY_DISMISS_HOSPITAL_TROOPS).SendRequest(Utils.Hash(
			"city_id", CityManager.inst.GetCityID(),
			"troops", Utils.Hash(info.ID, dismissCount)),
			(bool bSuccess, object data) =>
			{
				if (bSuccess)
				{
					OnClose();
				}
			}, true);
	}

	public void OnClose()
	{
		UIManager.inst.ClosePopup(ID, null);
	}
}
