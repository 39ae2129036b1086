/*
 * Each Show instantiates a new HeroPreview from the prefab and initializes its character with the
 * given gender. Hide destroys that instance and deactivates this object. GetHeroEquipments returns
 * null whenever no preview is held, for example after Hide.
 */
using UnityEngine;

public class WatchtowerHeroPreview : MonoBehaviour 
{
	#region UI Data
	public GameObject m_HeroPreviewPrefab;
	#endregion

	#region Private Data
	private GameObject m_HeroInstance;
	private HeroPreview m_HeroPreview;
	#endregion

	#region Public Method
	public void Show(HeroGender gender)
	{
		gameObject.SetActive (true);
		m_HeroInstance = GameObject.Instantiate(m_HeroPreviewPrefab) as GameObject;
		m_HeroPreview = m_HeroInstance.GetComponent<HeroPreview> ();
		m_HeroPreview.InitializeCharacter (gender);
	}

	public void Hide()
	{
		m_HeroPreview = null;
		GameObject.Destroy (m_HeroInstance);
		gameObject.SetActive (false);
	}

	public void OnClose()
	{
		Hide ();
	}

	public HeroEquipments GetHeroEquipments()
	{
		if (m_HeroPreview != null) {
			return m_HeroPreview.GetHeroEquipments();
		}
		return null;
	}
	#endregion
}
