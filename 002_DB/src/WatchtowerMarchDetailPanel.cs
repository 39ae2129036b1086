/*
 * Routes one march detail Hashtable to the player, army and boost sub-views, and owns a hero
 * preview created in Start. Start instantiates the preview prefab, hides it, places it under this
 * object's parent and resets its local position, rotation and scale. OnHeroClick then shows the
 * preview with the male gender.
 */
using System.Collections;
using UnityEngine;

public class WatchtowerMarchDetailPanel : MonoBehaviour 
{
	#region UI
	public GameObject m_HeroPreviewPrefab;
	public WatchtowerPlayerInfo m_PlayerInfo;
	public WatchtowerArmyInfo m_ArmyInfo;
	public WatchtowerBoostInfo m_BoostInfo;
		private GameObject m_HeroPreviewInstance;
		private WatchtowerHeroPreview m_HeroPreview;
	#endregion
	
	#region Monobehaviours
	void Start ()
	{
		m_HeroPreviewInstance = GameObject.Instantiate (m_HeroPreviewPrefab) as GameObject;
		m_HeroPreview = m_HeroPreviewInstance.GetComponent<WatchtowerHeroPreview>();
		m_HeroPreview.Hide ();
		m_HeroPreviewInstance.transform.parent = gameObject.transform.parent;
		m_HeroPreviewInstance.transform.localPosition = Vector3.zero;
		m_HeroPreviewInstance.transform.localRotation = Quaternion.identity;
		m_HeroPreviewInstance.transform.localScale = Vector3.one;
	}
	#endregion

	#region Public Method
	public void OnHeroClick ()
	{
		m_HeroPreview.Show (HeroGender.Male);
	}
	
	/// <summary>
	/// The same table goes to all three sub-views in turn, and each one reads only the keys it
	/// needs.
	/// </summary>
	public void UpdateMarcheDetailData (Hashtable data)
	{
		m_PlayerInfo.SetMarchDetailData (data);
		m_ArmyInfo.SetMarchDetailData (data);
		m_BoostInfo.SetMarchDetailData (data);
	}
	#endregion
}
