/*
 * Popup that shows two boost lines for a dragon. Each line joins the dragon's level boost as a
 * percent with the dark or light boost of the player's current tendency, coloured green or red by
 * sign.
 */
using UnityEngine;
using UI;

public class DragonStatsInfoPopup : Popup
{
    public class Parameter : PopupParameter
    {
       public DragonInfo dragonInfo;   
    }

    public static string DRAGON_STATS_INFO_POPUP = "Dragon/DragonStatsInfoPopup";

    public UILabel boostLabel1;
    public UILabel boostLabel2;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        var parameter = orgParam as Parameter;
        UpdateUI(parameter.dragonInfo);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    private void UpdateUI(DragonInfo dragonInfo)
    {
        var tendencyBoost = ConfigManager.inst.DB_ConfigDragonTendencyBoost.GetData(PlayerData.inst.dragonData.tendency);
        // boostLabel1 pairs the level boost with the dark boost and boostLabel2 with the light
        // boost; the P2 format multiplies by 100, so 0.125 shows as 12.50%.
        boostLabel1.text = string.Format("{0:P2}", dragonInfo.level_boost) + ConfigBoost(tendencyBoost.dark_boost);
        boostLabel2.text = string.Format("{0:P2}", dragonInfo.level_boost) + ConfigBoost(tendencyBoost.light_boost);

    }

    /// <summary>
    /// The boost arrives as text and is parsed as a float. For example "0.05" gives
    /// "[00FF00FF]+5.00%", and "-0.1" gives "[FF0000FF]-10.00%", with the sign written by hand on
    /// the absolute value.
    /// </summary>
    string ConfigBoost(string boost)
    {
        var cur = float.Parse(boost);
        return cur >= 0 ? "[00FF00FF]+" + string.Format("{0:P2}", cur) : "[FF0000FF]-" + string.Format("{0:P2}", -cur);
    }

    public void OnCloseButtonClick()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
