/*
 * One tile in a scrollable unit list, showing a unit's portrait, name and tier and whether it is
 * locked or being trained. UpdateUI fills the tile for a unit and the building it belongs to.
 * HighLight and UnHighLight switch between the selected and plain frames. OnClick passes the tile
 * to the callback given in UpdateUI.
 */
using System;
using UnityEngine;
using I2.Loc;

public class UnitRender : MonoBehaviour
{
	public GameObject highLight_normal;
	public GameObject highLight_locked;
	public GameObject normal;
	public GameObject locked;
	public UISprite unitTrainningSprite;
	public UISprite trapTrainningSprite;
	public UITexture portraitTexture;
	public UILabel nameLabel;
	public UILabel levelLabel;
	public Action<UnitRender> OnUnitRenderClick;

	private Unit_StatisticsInfo unit;
	private UISprite trainningIcon;
	public int InternalID;

	public void Hide()
	{
		gameObject.SetActive (false);
	}

	public void Show()
	{
		gameObject.SetActive (true);
	}

	public void UpdateUI(Unit_StatisticsInfo unit, long buildingID, Action<UnitRender> OnUnitRenderClick, UIScrollView scrollView)
	{
		this.unit = unit;
		this.OnUnitRenderClick = OnUnitRenderClick;
		unitTrainningSprite.gameObject.SetActive (false);
		trapTrainningSprite.gameObject.SetActive (false);
		// Units from a "fortress" building use the trap training icon and all others use the unit
		// icon. Both icons were hidden above, so a locked unit shows neither.
		if (unit.FromBuildingType == "fortress")
			trainningIcon = trapTrainningSprite;
		else
			trainningIcon = unitTrainningSprite;

		HideAllState ();
		if (BarracksManager.Instance.IsUnitUnlocked (unit.internalId)) {
			normal.SetActive (true);
			GreyUtility.Normal (locked);
			GreyUtility.Normal (portraitTexture.gameObject);
			Unit_StatisticsInfo trainning = BarracksManager.Instance.GetCurrentTrainningUnit (buildingID);
			// The icon shows only when the building's current training unit has this unit's
			// internal id.
			if (trainning != null && trainning.internalId == unit.internalId)
				trainningIcon.gameObject.SetActive (true);
			else
				trainningIcon.gameObject.SetActive (false);
		} else {
			locked.SetActive (true);
			GreyUtility.Grey (locked);
			GreyUtility.Grey (portraitTexture.gameObject);
		}

		// Inactive labels are included, so every label in the tile gets the localized name, not
		// just nameLabel.
		UILabel[] labels = GetComponentsInChildren<UILabel> (true);
		foreach (UILabel label in labels) {
			label.text = ScriptLocalization.Get (unit.Troop_Name_LOC_ID, false);
		}

		BuilderFactory.Instance.Build (portraitTexture, "Texture/Unit/portrait_unit_" + unit.ID, null, true);
		nameLabel.text = ScriptLocalization.Get (unit.Troop_Name_LOC_ID, false);
		levelLabel.text = Utils.GetRomaNumeralsBelowTen (unit.Troop_Tier);
		InternalID = unit.internalId;
		// Pointing the drag component at the list's scroll view lets drags that start on this tile
		// scroll the list.
		GetComponent<UIDragScrollView> ().scrollView = scrollView;
	}

	private void HideAllState()
	{
		highLight_normal.SetActive (false);
		highLight_locked.SetActive (false);
		normal.SetActive (false);
		locked.SetActive (false);
	}

	public void HighLight()
	{
		HideAllState ();
		// The lock state is checked again rather than cached, so the frame follows the current
		// unlock state.
		if (BarracksManager.Instance.IsUnitUnlocked (unit.internalId))
			highLight_normal.SetActive (true);
		else
			highLight_locked.SetActive (true);
	}

	public void UnHighLight()
	{
		HideAllState ();
		if (BarracksManager.Instance.IsUnitUnlocked (unit.internalId))
			normal.SetActive (true);
		else
			locked.SetActive (true);
	}

	public Unit_StatisticsInfo Unit
	{
		get { return unit; }
	}

	public void OnClick()
	{
		if (OnUnitRenderClick != null)
			OnUnitRenderClick (this);
	}
}
