/*
 * Shows one equipment slot of the player profile for the type set in the inspector. It shows a
 * category icon, and either the equipped item's icon and quality when the hero has one in that
 * slot, or an empty state with a red dot when the inventory holds an item of that type. Start and
 * OnEnable both refresh the slot, and clicking opens the equipment dialog for the same type.
 */
using UnityEngine;
using DB;
using UI;

public class PlayerProfileEquipmentSlot : MonoBehaviour
{
    [SerializeField]
    GameObject m_Dot;
    [SerializeField]
    GameObject m_Equipped;
    [SerializeField]
    GameObject m_Unequipped;
    [SerializeField]
    UITexture m_ItemIcon;
    [SerializeField]
    UITexture m_ItemQuality;
    [SerializeField]
    UITexture m_ItemCategory;
    [SerializeField]
    HeroItemType m_EquipmentType;

    /// <summary>
    /// Set by Start. OnEnable runs before Start on first activation, so this flag keeps OnEnable
    /// from refreshing until Start has run once, while later re-enables still refresh.
    /// </summary>
    bool       m_Start = false;
    InventoryItemData m_InventoryItemData;

    void OnEnable()
    {
        if (this.m_Start)
        {
            this.UpdateCategory();
            this.UpdateSlot();
        }
    }

    void Start()
    {
        this.m_Start = true;

        this.UpdateCategory();
        this.UpdateSlot();
    }

    void UpdateCategory()
    {
        // The enum's integer value picks the icon, e.g. a type of 3 gives
        // Texture/Equipment/icon_equipment_3.
        string path = "Texture/Equipment/icon_equipment_" + (int)this.m_EquipmentType;
        this.SetItemCategory(path);
        this.SetUnequipped(true);
    }

    void SetUnequipped(bool active)
    {
        if (this.m_Unequipped != null)
        {
            this.m_Unequipped.SetActive(active);
        }
    }

    void UpdateSlot()
    {
        //using the equipments id int slot to check equipped item 
        int equipmentIDInSlot = PlayerData.inst.heroData.equipments.GetSlotEquipID((int)this.m_EquipmentType);
        // An ID of 0 means nothing is equipped in this slot; otherwise the item is looked up in
        // the player's inventory by that ID.
        if (equipmentIDInSlot != 0)
        {
            InventoryItemData inventoryItemData = DBManager.inst.DB_Inventory.GetMyItemByItemID(equipmentIDInSlot);
            BuilderFactory.Instance.HandyBuild(this.m_ItemIcon, inventoryItemData.equipment.ImagePath);
            BuilderFactory.Instance.HandyBuild(this.m_ItemQuality, inventoryItemData.equipment.QualityImagePath);
            this.m_Equipped.SetActive(true);
            this.m_Unequipped.SetActive(false);
            this.m_Dot.SetActive(false);
        }
        else
        {
            //Not equipped, but have the other items with in the same type , will have the red dot for notification
            bool haveEquipmentWithinSameType = DBManager.inst.DB_Inventory.HasMyEquipmentByType((int)m_EquipmentType);
            this.m_Equipped.SetActive(false);
            this.m_Unequipped.SetActive(true);
            this.m_Dot.SetActive(haveEquipmentWithinSameType);
        }

    }

    void SetItemCategory(string path)
    {
        if (this.m_ItemCategory != null)
        {
            BuilderFactory.Instance.HandyBuild(this.m_ItemCategory, path);
        }
    }

    public void OnClicked()
    {
        PlayerEquipmentDialog.Parameter parameter = new PlayerEquipmentDialog.Parameter();
        parameter.equipmentType = this.m_EquipmentType;
        UIManager.inst.OpenDlg("PlayerProfile/PlayerEquipmentDlg", parameter, true, true, true);
    }


}
