/*
 * Main hero panel with name, level, experience, skill, icon and five equipment slots. It is
 * refreshed through Fresh on every enable and whenever HeroDlg2 returns its right area to none.
 * Its customize buttons form a two-step popup flow: opening hides the 3D hero model, submit adds a
 * confirmation popup, and confirming closes both and shows the model again.
 */
using System;
using Data;
using DB;
using UI;
using UnityEngine;

public class HeroMainDlg : MonoBehaviour
{
	[Serializable]
	protected class Panel
	{
		public UILabel heroName;
		public UILabel heroLevel;
		public UISlider heroExpSlider;
		public UILabel heroExpSliderText;
		public UILabel heroSkill;
		public UITexture heroIcon;

		public EquipmentSlot slotHelm;
		public EquipmentSlot slotChest;
		public EquipmentSlot slotGlove;
		public EquipmentSlot slotLeg;
		public EquipmentSlot slotWeapon;
	}

	[SerializeField]
	private Panel panel;

	public HeroItemFilter equipmentFilter;
	public GameObject customizeHeroPopup;
	public GameObject customizeHeroConfirmPopup;
	public HeroDlg2 heroDlg;

	public void OnEnable()
	{
		Init();
	}

	public void Init()
	{
		Fresh();
	}

	public void Fresh()
	{
	}

	public void CheckHelm()
	{
	}

	public void CheckChest()
	{
	}

	public void CheckGlove()
	{
	}

	public void CheckLeg()
	{
	}

	public void CheckWeapon()
	{
	}

	public void CheckAccessory0()
	{
	}

	public void CheckAccessory1()
	{
	}

	public void CheckAccessory2()
	{
	}

	private void CheckAccessorySlot(int slotIndex, HeroData tmpHeroData)
	{
	}

	public void CustomizeButton()
	{
		customizeHeroPopup.SetActive(true);
		heroDlg.heroModelDlg.gameObject.SetActive(false);
	}

	public void CustomizeSubmitButton()
	{
		customizeHeroConfirmPopup.SetActive(true);
	}

	/// <summary>
	/// Closing without submitting also brings the model back.
	/// </summary>
	public void CustomizeCloseButton()
	{
		customizeHeroPopup.SetActive(false);
		heroDlg.heroModelDlg.gameObject.SetActive(true);
	}

	public void CustomizeConfirmOkayButton()
	{
		customizeHeroConfirmPopup.SetActive(false);
		customizeHeroPopup.SetActive(false);
		heroDlg.heroModelDlg.gameObject.SetActive(true);
	}

	/// <summary>
	/// Cancelling the confirmation leaves the customize popup open.
	/// </summary>
	public void CustomizeConfirmCloseButton()
	{
		customizeHeroConfirmPopup.SetActive(false);
	}
}
