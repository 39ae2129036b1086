/*
 * Shows the name and description of a tile's resource type. OnShow takes the tile from its
 * Parameter and fills the title and content labels through two switches on the tile type. Types
 * outside the four resources get an empty title and a generic description.
 */
using UnityEngine;
using UI;

public class ResourceTileInfo : Dialog
{
    public UILabel m_Title;
    public UILabel m_Content;

    private Parameter m_Parameter;

    public void OnCloseButtonClick()
    {
        UIManager.inst.CloseDlg();
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // GetTitle and GetContent read m_Parameter.tileData without a check, so OnShow needs a
        // Parameter whose tileData is not null.
        m_Parameter = orgParam as Parameter;

        m_Title.text = GetTitle();
        m_Content.text = GetContent();
    }

    string GetTitle()
    {
        switch (m_Parameter.tileData.TileType)
        {
            case TileType.Resource1:
                return Utils.XLAT("march_send_march_aim_type_uppercase_food");
            case TileType.Resource2:
                return Utils.XLAT("march_send_march_aim_type_uppercase_wood");
            case TileType.Resource3:
                return Utils.XLAT("march_send_march_aim_type_uppercase_ore");
            case TileType.Resource4:
                return Utils.XLAT("march_send_march_aim_type_uppercase_silver");
            default:
                return string.Empty;
        }
    }

    string GetContent()
    {
        switch (m_Parameter.tileData.TileType)
        {
            case TileType.Resource1:
                return Utils.XLAT("kingdom_resource_food_info_description");
            case TileType.Resource2:
                return Utils.XLAT("kingdom_resource_wood_info_description");
            case TileType.Resource3:
                return Utils.XLAT("kingdom_resource_ore_info_description");
            case TileType.Resource4:
                return Utils.XLAT("kingdom_resource_silver_info_description");
            default:
                return Utils.XLAT("kingdom_resource_info_description");
        }
    }

    /// <summary>
    /// Carries the tile whose type picks the text; only its TileType is read.
    /// </summary>
    public class Parameter : Dialog.DialogParameter
    {
        public TileData tileData;
    }
}
