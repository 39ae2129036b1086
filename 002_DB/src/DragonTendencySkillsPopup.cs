using UnityEngine;
using UI;
using DB;

/// <summary>
/// Pages through the dragon's tendency skills in the tendency bar's order, one at a time: its icon,
/// name and description, marked when it is the skill the dragon's tendency gives now.
/// </summary>
public class DragonTendencySkillsPopup : Popup
{
	public class Parameter : Popup.PopupParameter
	{
		public DragonData dragonData;

		/// <summary>
		/// The position in the tendency bar of the skill shown first.
		/// </summary>
		public int startIndex;
	}

	public UITexture m_SkillIcon;
	public UILabel m_SkillName;
	public UILabel m_SkillDesc;
	public GameObject m_Active;
	public UIButton m_PrevButton;
	public UIButton m_NextButton;

	private DragonData m_DragonData;
	private int m_Index;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		Parameter param = orgParam as Parameter;
		m_DragonData = param.dragonData;
		m_Index = Mathf.Clamp(param.startIndex, 0, DragonUtils.GetDragonTendencySkillCount() - 1);
		UpdateUI();
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		BuilderFactory.Instance.Release(m_SkillIcon);
		base.OnHide(orgParam);
	}

	public void OnPrevClick()
	{
		if (m_Index > 0)
		{
			m_Index--;
			UpdateUI();
		}
	}

	public void OnNextClick()
	{
		if (m_Index < DragonUtils.GetDragonTendencySkillCount() - 1)
		{
			m_Index++;
			UpdateUI();
		}
	}

	public void OnCloseClick()
	{
		UIManager.inst.ClosePopup(ID);
	}

	/// <summary>
	/// The description takes the row's display value in place of its {0}.
	/// </summary>
	private void UpdateUI()
	{
		ConfigDragonTendencyBoostInfo info = ConfigManager.inst.DB_ConfigDragonTendencyBoost.Get(DragonUtils.DRAGON_TENDENCY_SKILL_IDS[m_Index]);
		if (info != null)
		{
			BuilderFactory.Instance.HandyBuild(m_SkillIcon, info.IconPath, null);
			m_SkillName.text = Utils.XLAT(info.localization);
			m_SkillDesc.text = string.Format(Utils.XLAT(info.skill_description), info.display_value);
			m_Active.SetActive(info.ID == DragonUtils.GetDragonTendencySkillID(m_DragonData));
		}
		m_PrevButton.isEnabled = m_Index > 0;
		m_NextButton.isEnabled = m_Index < DragonUtils.GetDragonTendencySkillCount() - 1;
	}
}
