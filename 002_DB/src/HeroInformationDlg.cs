/*
 * Item detail view whose widgets, including the benefits grid, the scroll view and a template
 * benefit slot, are grouped in one panel serialized in the editor.
 */
using System;
using DB;
using UnityEngine;

public class HeroInformationDlg : MonoBehaviour
{
	[Serializable]
	protected class Panel
	{
		public ItemSlot_New itemSlot;
		public UILabel itemName;
		public UILabel itemDetail;
		public UILabel itemLevel;
		public UIGrid benefitsGrid;
		public UIScrollView scrollView;
		public ItemSkillBenefitCompareSlot benefitSlotOrg;
	}

	[SerializeField]
	private Panel panel;


	public void Setup(long itemId)
	{
	}
}
