/*
 * Feeds IconListComponentData to the icon list, then sizes the background to the list's height
 * plus 50.
 */
using UnityEngine;

public class RewardItemComponent : ComponentRenderBase
{
    public IconListComponent icons;
    public UISprite bg;

    public override void Init()
    {
        base.Init();
        var local = data as IconListComponentData;
        icons.FeedData(local);
        var bounds = NGUIMath.CalculateRelativeWidgetBounds(icons.transform);
        // Measured after FeedData so the new icons count. A list 120 units tall gives a background
        // of 170.
        bg.height = (int)bounds.size.y + 50;

    }
}



public class RewardItemComponentData : IComponentData
{
    public System.Collections.Generic.List<ItemProperty> items;

    public class ItemProperty
    {
        public string icon;
        public string name;
        public long count;
    }
}
