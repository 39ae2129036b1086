/*
 * Holds the inspector references for the labels, sliders and reward sprites of a PVE result
 * screen. It has no logic of its own.
 */
using UnityEngine;

public class PVEResult : MonoBehaviour {
	public UILabel titleLabel;
	public UILabel xpEarned;
	public UILabel troopsSurvived;
	public UILabel enemyKilled;
	public UILabel lostInfantryLabel;
	public UISlider lostInfantrySlider;
	public UILabel lostCavalryLabel;
	public UISlider lostCavalrySlider;
	public UILabel lostRangedLabel;
	public UISlider lostRangedSlider;
	public UILabel lostArtilleryCloseLabel;
	public UISlider lostArtilleryCloseSlider;
	public UILabel lostArtilleryDistanceLabel;
	public UISlider lostArtilleryDistanceSlider;
	public UISprite[] rewardObject;
	public UILabel[] rewardLabel;
	
	public enum TroopType
	{
		infantry = 0,
		ranged,
		cavalry,
		mage,
		siege,
		/// <summary>
		/// Follows the five troop types, so its value is 5.
		/// </summary>
		count
	}
}
