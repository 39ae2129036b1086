using System;
using UnityEngine;
using DB;

/// <summary>
/// One research of a tier in the alliance research list: its icon, name, level and donations so
/// far, and a mark on the research the alliance marked. A tap on the slot, its mark button or its
/// research button reports the research id to the owner; research is offered only once the
/// donations reach the research's total.
/// </summary>
public class AllianceTechSlot : MonoBehaviour
{
	public UITexture icon;
	public UILabel techName;
	public UILabel level;
	public UIProgressBar progress;
	public UILabel progressText;
	public GameObject mark;
	public UIButton researchButton;

	public Action<int> onSlotClick;
	public Action<int> onMarkClick;
	public Action<int> onResearchClick;

	private int _researchId;

	public void Setup(int researchId)
	{
		_researchId = researchId;
		AllianceTechInfo info = ConfigManager.inst.DB_AllianceTech.GetItem(researchId);
		AllianceTechData data = DBManager.inst.DB_AllianceTech.Get(researchId);
		int donation = (data == null) ? 0 : data.donation;

		BuilderFactory.Instance.HandyBuild(icon, info.ImagePath, null, true);
		techName.text = info.LocName;
		level.text = info.Level.ToString();
		progress.value = info.TotalExp > 0 ? Mathf.Clamp01((float)donation / info.TotalExp) : 1f;
		progressText.text = donation.ToString() + "/" + info.TotalExp.ToString();
		mark.SetActive(PlayerData.inst.allianceData.techMark == researchId);
		researchButton.isEnabled = donation >= info.TotalExp;
	}

	public void OnSlotClick()
	{
		if (onSlotClick != null)
		{
			onSlotClick(_researchId);
		}
	}

	public void OnMarkClick()
	{
		if (onMarkClick != null)
		{
			onMarkClick(_researchId);
		}
	}

	public void OnResearchClick()
	{
		if (onResearchClick != null)
		{
			onResearchClick(_researchId);
		}
	}
}
