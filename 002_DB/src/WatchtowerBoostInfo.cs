/*
 * Switches the boost section between its locked and unlocked views by watchtower level, unlocking
 * at level 15 or above; the data argument is not read.
 */
using System.Collections;
using UnityEngine;

public class WatchtowerBoostInfo : MonoBehaviour{
	#region UI
	public GameObject m_BoostLocked;
	public GameObject m_BoostUnlocked;
	#endregion

	#region Public Method
	public void SetMarchDetailData (Hashtable data)
	{
		int level = WatchtowerUtilities.GetWatchtowerLevel ();
		if (level >= 15) {
			m_BoostLocked.SetActive(false);
			m_BoostUnlocked.SetActive(true);
		}
		else {
			m_BoostLocked.SetActive(true);
			m_BoostUnlocked.SetActive(false);
		}
	}
	#endregion
}
