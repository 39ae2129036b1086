/*
 * Holds one troop type's ID, wounded total and count chosen for healing.
 */
using UnityEngine;

public class HealTroopInfo {
	public string ID;
	public int total;
	public int healing;

	public HealTroopInfo(string id, int total, int healing)
	{
		this.ID = id;
		this.total = total;
		this.healing = healing;
	}
}
