/*
 * Renders one equipment entry. Init casts the fed data to EquipmentComponentData, fills the name
 * and level-requirement labels, optionally shows an equipped marker, colors the name by quality
 * and builds the icon and quality background textures, which Dispose releases.
 * EquipmentComponentData resolves both configs from a single equipment ID when it is constructed.
 */
using DB;
using I2.Loc;
using UnityEngine;

public class EquipmentComponent : ComponentRenderBase
{
    public UITexture icon;
    public UITexture background;

    public UILabel equipmentScrollName;
    public UILabel levelRequireLabel;
    public GameObject selected;

    public EquipmentComponentData componentData;

    public GameObject isEquiped;
    public override void Init()
    {
        // The as-cast yields null for any other data type, and every access to componentData below
        // depends on it.
        componentData = data as EquipmentComponentData;

        equipmentScrollName.text = componentData.itemInfo.LocName;

        int heroLevel = PlayerData.inst.heroData.level;

        // The requirement text stays uncolored when heroLevelMin is at most the hero level;
        // otherwise an NGUI color tag is prefixed. Example: min 10 with hero level 8 gets the tag,
        // min 10 with hero level 12 does not.
        string colorStr = componentData.equipmentInfo.heroLevelMin <= heroLevel ? string.Empty : "[FF0000]";

        levelRequireLabel.text = colorStr + string.Format(Utils.XLAT("forge_equip_requirement"), componentData.equipmentInfo.heroLevelMin);

        // The equipped marker is optional in the prefab, so the inventory lookup runs only when it
        // is assigned.
        if (isEquiped != null)
        {
            var data = DBManager.inst.DB_Inventory.GetMyItemByInternalID(componentData.equipmentInfo.internalId);

            isEquiped.SetActive(data.isEquipped);
        }

        EquipmentManager.Instance.ConfigQualityLabelWithColor(equipmentScrollName, componentData.equipmentInfo.quality);

        BuilderFactory.Instance.Build(icon,
         componentData.itemInfo.ImagePath, null, true);

        BuilderFactory.Instance.Build(background,
         componentData.equipmentInfo.QualityImagePath, null, true);
    }

    /// <summary>
    /// Releases exactly the two textures built in Init.
    /// </summary>
    public override void Dispose()
    {
        BuilderFactory.Instance.Release(icon);

        BuilderFactory.Instance.Release(background);
    }

    /// <summary>
    /// Write-only; toggles the selection highlight only when one is assigned.
    /// </summary>
    public bool Select
    {
        set
        {
            if (selected != null)
            {
                selected.SetActive(value);
            }
        }
    }

}

public class EquipmentComponentData : IComponentData
{
    public ConfigEquipmentMainInfo equipmentInfo;
    public ItemStaticInfo itemInfo;

    /// <summary>
    /// The second lookup depends on the first, because the item config is found through
    /// equipmentInfo.itemID.
    /// </summary>
    public EquipmentComponentData(int euipmentID)
    {
        this.equipmentInfo = ConfigManager.inst.DB_EquipmentMain.GetData(euipmentID);
        this.itemInfo = ConfigManager.inst.DB_Items.GetItem(equipmentInfo.itemID);
    }
}
