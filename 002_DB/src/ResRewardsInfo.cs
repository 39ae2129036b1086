/*
 * Shows a resource reward as a sprite icon and a "+" count. Each ResType value maps to a fixed
 * sprite name.
 */
#pragma warning disable 169, 649

using UnityEngine;

public class ResRewardsInfo : MonoBehaviour
{
    public enum ResType
    {
        Wood,
        Food,
        Ore,
        Silver,
        Coin,
        Steel,
    }
    public UISprite icon;
    public UILabel enhance;
    
    public void SeedData(Data d)
    {
        if (null != enhance)
        {
            enhance.text = "+" + d.count;
        }
        string spriteName = null;
        // Every enum member has a case. The default branch only catches values outside the enum,
        // such as a cast integer, and leaves the sprite name null.
        switch (d.rt)
        {
            case ResType.Food:
                spriteName = "food_icon";
                break;
            case ResType.Wood:
                spriteName = "wood_icon";
                break;
            case ResType.Ore:
                spriteName = "ore_icon";
                break;
            case ResType.Silver:
                spriteName = "silver_icon";
                break;
            case ResType.Coin:
                spriteName = "icon_currency_premium";
                break;
            case ResType.Steel:
                spriteName = "steel_icon";
                break;
            default:
                break;
        }
        icon.spriteName = spriteName;
    }

    public class Data
    {
        public ResType rt;
        public int count;
    }
}
