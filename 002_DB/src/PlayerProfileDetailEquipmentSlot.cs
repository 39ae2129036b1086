/*
 * Draws one equipment slot of a fixed item type. SetData stores the user, loads the category icon
 * for the slot type, then looks up what that user has equipped of this type to show its icon and
 * quality, or shows the empty state.
 */
using UnityEngine;

public class PlayerProfileDetailEquipmentSlot : MonoBehaviour {

	[SerializeField]
	private GameObject m_Equipped;
	[SerializeField]
	private GameObject m_Unequipped;
	[SerializeField]
	private UITexture m_ItemIcon;
	[SerializeField]
	private UITexture m_ItemQuality;
	[SerializeField]
	private UITexture m_ItemCategory;

	[SerializeField]
	private HeroItemType m_EquipmentType;

	private DB.UserData m_UserData;

    public void SetData(DB.UserData userData)
    {
        m_UserData = userData;
        UpdateCategory();
        UpdateSlot();
    }

    private void UpdateCategory()
    {
		// The path uses the enum's integer value, so a type of 3 loads icon_equipment_3.
		string imagePath = "Texture/Equipment/icon_equipment_" + (int)m_EquipmentType;
		BuilderFactory.Instance.HandyBuild (m_ItemCategory, imagePath, null);
    }

    private void UpdateSlot()
    {
		// The lookup uses the stored user's uid, so SetData must set m_UserData before this runs.
		var equipment = DB.DBManager.inst.DB_Inventory.GetEquippedItemByType(m_UserData.uid, (int)m_EquipmentType);
        if (equipment != null)
        {
			BuilderFactory.Instance.HandyBuild (m_ItemIcon, equipment.equipment.ImagePath, null);
			BuilderFactory.Instance.HandyBuild (m_ItemQuality, equipment.equipment.QualityImagePath, null);
			m_Equipped.SetActive (true);
			m_Unequipped.SetActive (false);
        }
        else
        {
            m_Equipped.SetActive(false);
            m_Unequipped.SetActive(true);
        }
    }
}
