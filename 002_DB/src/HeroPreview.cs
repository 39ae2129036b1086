/*
 * Spawns a hero model chosen by gender as a child of this object for a 3D preview, and keeps its
 * HeroEquipments component. InitializeCharacter must run first. Until it succeeds,
 * GetHeroEquipments returns null.
 */
using UnityEngine;

public class HeroPreview : MonoBehaviour 
{
    GameObject m_HeroInstance = null;
    HeroEquipments m_HeroEquipments = null;
    void Start () 
    {
	    
	}

    public void InitializeCharacter(HeroGender gender)
    {
        // This stays null for any gender other than Male or Female, and then nothing is spawned.
        GameObject heroInstance = null;
        if (gender == HeroGender.Male)
        {
            heroInstance = AssetManager.Instance.HandyLoad("Prefab/prefabs/hero_male", null) as GameObject;
        }
        else if (gender == HeroGender.Female)
        {
            heroInstance = AssetManager.Instance.HandyLoad("Prefab/prefabs/hero_female", null) as GameObject;
        }

        if (heroInstance != null)
        {
            m_HeroInstance = GameObject.Instantiate(heroInstance) as GameObject;
            // After parenting, the local position, rotation and scale are reset. The model sits at
            // this object's origin, turned 180 degrees around Y, at unit scale.
            m_HeroInstance.transform.parent = this.gameObject.transform;
            m_HeroInstance.transform.localPosition = Vector3.zero;
            m_HeroInstance.transform.localRotation = Quaternion.Euler(0, 180, 0);
            m_HeroInstance.transform.localScale = Vector3.one;
            m_HeroEquipments = m_HeroInstance.GetComponent<HeroEquipments>();
            m_HeroInstance.layer = LayerMask.NameToLayer("UI3D");

            // Only the root and its direct children move to the UI3D layer. Deeper descendants
            // keep their prefab layer.
            int transChildCount = m_HeroInstance.transform.childCount;
            for (int index = 0; index < transChildCount; ++index)
            {
                Transform trans = m_HeroInstance.transform.GetChild(index);
                trans.gameObject.layer = LayerMask.NameToLayer("UI3D");
            }
        }
    }

    public HeroEquipments GetHeroEquipments()
    {
        return m_HeroEquipments;
    }
}
