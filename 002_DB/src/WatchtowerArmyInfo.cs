/*
 * Fills the army part of a march detail from a Hashtable, revealing more as the watchtower level
 * rises: the estimated total at level 11, per-troop rows at 13 and hero presence at 19. Below each
 * threshold the matching locked view is shown instead. Troop rows are instantiated from m_Renderer
 * under m_Table and tracked in m_RendererList, so the next update destroys them before building
 * new ones.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class WatchtowerArmyInfo : MonoBehaviour
{
	public GameObject m_Renderer;
	public UITable m_Table;
	public UILabel m_TotalLabel;
	public UILabel m_TotalLabelUnlocked;
	public GameObject m_TroopDetailsLocked;
	public GameObject m_TroopDetailsUnlocked;
	public GameObject m_HeroLocked;
	public GameObject m_HeroUnlocked;
	public GameObject m_HeroExist;
	public GameObject m_HeroNotExist;

	#region private data
	private List<GameObject> m_RendererList = new List<GameObject> ();
	#endregion

	#region Public Method
	public void SetMarchDetailData (Hashtable data)
	{
		// The total is read with "as string", so a non-string value sets the label to null.
		m_TotalLabel.text = data["total_troops_estimate"] as string;
		int level = WatchtowerUtilities.GetWatchtowerLevel ();
		if (level >= 11) {
			m_TotalLabel.gameObject.SetActive (true);
			m_TotalLabelUnlocked.gameObject.SetActive (false);
		} 
		else {
			m_TotalLabel.gameObject.SetActive (false);
			m_TotalLabelUnlocked.gameObject.SetActive (true);
		}

		if (level >= 13) {
			m_TroopDetailsLocked.SetActive(false);
			m_TroopDetailsUnlocked.SetActive(true);
			UpdateTroopList (data);
		} 
		else {
			m_TroopDetailsLocked.SetActive(true);
			m_TroopDetailsUnlocked.SetActive(false);
		}

		if (level >= 19) {
			m_HeroLocked.SetActive(false);
			m_HeroUnlocked.SetActive(true);
			UpdateHeroInfo(data);
		}
		else {
			m_HeroLocked.SetActive(true);
			m_HeroUnlocked.SetActive(false);
		}
	}
	#endregion
	#region private method
	private void Clear ()
	{
		int count = m_RendererList.Count;
		for (int i = 0; i < count; ++i) {
			// Each row is detached before Destroy because Unity destroys objects only at the end
			// of the frame. Without that, old rows would still be counted by the Reposition that
			// follows in UpdateTroopList.
			m_RendererList [i].transform.parent = null;
			Destroy (m_RendererList [i]);
		}
		m_RendererList.Clear ();
	}

	private void UpdateTroopList (Hashtable data)
	{
		Clear ();
		Hashtable troopsHashtable = data ["troops"] as Hashtable;
		IDictionaryEnumerator enumerator = troopsHashtable.GetEnumerator ();
		while (enumerator.MoveNext ()) {
			// Each entry of the "troops" table becomes one row: its key and value, both cast to
			// string, go to the row renderer.
			string key = enumerator.Key as string;
			string value = enumerator.Value as string;
			GameObject instance = GameObject.Instantiate (m_Renderer);
			instance.transform.parent = m_Table.transform;
			instance.transform.localPosition = Vector3.zero;
			instance.transform.localRotation = Quaternion.identity;
			instance.transform.localScale = Vector3.one;
			WatchtowerToopsItemRenderer renderer = instance.GetComponent<WatchtowerToopsItemRenderer> ();
			renderer.SetData (key, value);
			
			UIStretch[] stretchs = instance.GetComponentsInChildren<UIStretch>();
			for (int i = 0; i < stretchs.Length; i++)
			{
				// Every UIStretch in the row is pointed at the table so the row sizes itself
				// against it.
				stretchs[i].container = m_Table.gameObject;
			}
			
			m_RendererList.Add (instance);
		}

		m_Table.Reposition ();
	}
	
	private void UpdateHeroInfo(Hashtable data)
	{
		Hashtable heroHashtable = data["hero"] as Hashtable;
		bool exists = false;
		// The "exists" flag is parsed from a string. A missing or unparsable value leaves it
		// false, which shows the not-exist view.
		bool.TryParse (heroHashtable["exists"] as string, out exists);
		if (exists) {
			m_HeroExist.SetActive(true);
			m_HeroNotExist.SetActive(false);
		}
		else {
			m_HeroExist.SetActive(false);
			m_HeroNotExist.SetActive(true);
		}
	}
	#endregion
}
