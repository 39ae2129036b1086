/*
 * Displays one reward as a text label plus an icon on one of three widgets: resourceIcon by atlas
 * sprite name, or ui2dSprite or itemIcon loaded through BuilderFactory. DisplayType picks the
 * widget. While it is None, each SetData chooses one from the reward type, and once chosen it
 * stays until SetDisplayType changes it. HideOther then shows only the chosen widget, GetImagePath
 * supplies the icon path, and Clear releases the loaded images.
 */
using UnityEngine;
using DB;

public class RewardNormalItem : MonoBehaviour {

    public UILabel rewardName;
    public UITexture itemIcon;
    public UI2DSprite ui2dSprite;
    public UISprite resourceIcon;

    public enum DisplayTypeEum
    {
        None,
        UISprite ,
        UI2DSprite,
        UITexture
    }
    /// <summary>
    /// None means the next SetData picks the widget from the reward type.
    /// </summary>
    public DisplayTypeEum DisplayType;

    public enum RewardType
    {
        none,
        food,
        wood,
        ore,
        silver,
        gold,
        lord_exp,
        dragon_exp,
        alliance_fund,
        alliance_exp,
        alliance_donation,
        honor,
        item
    }

    public  RewardType rewardType;

    /// <summary>
    /// When true, Start loads the icon for the inspector-set rewardType; when false, the
    /// count-first SetData loads it instead.
    /// </summary>
    public  bool autoLoad;
    // Use this for initialization
    void Start () {
        if (autoLoad){
            AutoLoad();
        }
	}

    /// <summary>
    /// With DisplayType None, no widget is returned and no icon is loaded.
    /// </summary>
    void AutoLoad()
    {

        string imgPath = GetImagePath(rewardType);
        UIWidget widget = GetUIWidget();
        if (widget is UISprite) {
            resourceIcon.spriteName = imgPath;
        } else if (widget != null) {
            BuilderFactory.Instance.HandyBuild(widget, imgPath, null);
        }
    }

    public void SetDisplayType(DisplayTypeEum DisplayType)
    {
        this.DisplayType = DisplayType;
    }

    /// <summary>
    /// The display type is chosen from the type argument, while the icon comes from rewardType,
    /// which keeps its earlier value when type is none. With DisplayType still None, a none
    /// argument picks UITexture.
    /// </summary>
    public void SetData(int count, RewardType type = RewardType.none)
    {
        rewardName.text = count.ToString();
        if (type != RewardType.none)
        {
            rewardType = type;
        }
        SetDisplaytype(type);
        HideOther();

        if (!autoLoad)
        {
            AutoLoad();
        }
    }

    /// <summary>
    /// A non-empty path replaces the default icon path for the type.
    /// </summary>
    public void SetData(RewardType type, string name, string path = "")
    {
        SetDisplaytype(type);
        rewardName.text = name;
        HideOther();

        UIWidget widget = GetUIWidget();
        if (string.IsNullOrEmpty(path))
        {
            path = GetImagePath(type);
        }
        if (widget is UISprite)
        {
            resourceIcon.spriteName = path;
        }
        else if (widget != null)
        {
            BuilderFactory.Instance.HandyBuild(widget, path, null);
        }
    }


    public void SetData(RewardType type, int count, int item_id = 0)
    {
        SetDisplaytype(type);
        HideOther();

        // A count of 0 or less shows the item's localized name instead of a number; if the item is
        // not found, the label keeps its old text.
        if (count <= 0)
        {
            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(item_id);
            if (itemInfo != null)
            {
                rewardName.text = itemInfo.LocName;
            }
        }
        else
        {
            // Items get an X prefix, so a count of 5 for an item shows X5, while resource counts
            // get no prefix. Both pass through Utils.FormatThousands.
            rewardName.text = (item_id > 0 ? "X" : string.Empty) + Utils.FormatThousands(count.ToString());
        }

        string imgPath = GetImagePath(type, item_id);
        UIWidget widget = GetUIWidget();
        if (widget is UISprite)
        {
            resourceIcon.spriteName = imgPath;
        }
        else if (widget != null)
        {
            BuilderFactory.Instance.HandyBuild(widget, imgPath, null);
        }
    }

    /// <summary>
    /// Acts only while DisplayType is None. Food, wood, ore, silver, gold and lord_exp use the
    /// atlas sprite; dragon_exp, alliance_fund, alliance_exp and honor use UI2DSprite; everything
    /// else, including item and alliance_donation, uses UITexture.
    /// </summary>
    void SetDisplaytype(RewardType type)
    {
        if (DisplayType == DisplayTypeEum.None)
        {
            switch (type)
            {
                case RewardType.food:
                case RewardType.wood:
                case RewardType.ore:
                case RewardType.silver:
                case RewardType.gold:
                case RewardType.lord_exp:
                    DisplayType = DisplayTypeEum.UISprite;
                    break;
                case RewardType.dragon_exp:
                case RewardType.alliance_fund:
                case RewardType.alliance_exp:
                case RewardType.honor:
                    DisplayType = DisplayTypeEum.UI2DSprite;    
                    break;
                default:
                    DisplayType = DisplayTypeEum.UITexture;
                    break;
            }
        }
    }



    /// <summary>
    /// Only the two BuilderFactory-loaded widgets are released, since resourceIcon holds just a
    /// sprite name.
    /// </summary>
    public void Clear()
    {
        if (ui2dSprite != null)
        {
            BuilderFactory.Instance.Release(ui2dSprite);
        }
        if (itemIcon != null)
        {
            BuilderFactory.Instance.Release(itemIcon);
        }
    }

    /// <summary>
    /// An item_id above 0 with a matching item returns that item's image path first. Otherwise the
    /// type decides, and dragon_exp, none and item give an empty string.
    /// </summary>
    string GetImagePath(RewardType type, int item_id = 0)
    {
        string result = string.Empty;
        if (item_id > 0)
        {
            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(item_id);
            if (itemInfo != null)
            {
                return itemInfo.ImagePath;
            }
        }

        switch (type)
        {
            case RewardType.food:
                result = "food_icon";
                break;
            case RewardType.wood:
                result = "wood_icon";
                break;
            case RewardType.ore:
                result = "ore_icon";
                break;
            case RewardType.silver:
                result = "silver_icon";
                break;
            case RewardType.gold:
                result = "icon_currency_premium";
                break;
            case RewardType.lord_exp:
                result = "xp_icon";
                break;
            case RewardType.alliance_exp:
                result = "Texture/Alliance/alliance_exp";
                break;
            case RewardType.alliance_fund:
                result = "Texture/Alliance/alliance_fund";
                break;
            case RewardType.honor:
                result = "Texture/Alliance/alliance_honor";
                break;
				case RewardType.dragon_exp:
				break;
            case RewardType.alliance_donation:
                result = "Texture/Alliance/alliance_donate";
                break;
        }
        return result;
    }


    /// <summary>
    /// Returns null for None, which makes every caller skip loading.
    /// </summary>
    UIWidget GetUIWidget()
    {
        UIWidget widget = null;
        switch (DisplayType)
        {
            case DisplayTypeEum.UI2DSprite:
                widget = ui2dSprite;
                break;
            case DisplayTypeEum.UISprite:
                widget = resourceIcon;
                break;
            case DisplayTypeEum.UITexture:
                widget = itemIcon;
                break;
        }
        return widget;
    }

    /// <summary>
    /// Shows the widget matching DisplayType and hides the other two; with None, nothing changes.
    /// </summary>
    void HideOther()
    {
        switch (DisplayType)
        {
            case DisplayTypeEum.UI2DSprite:
                SetGO(ui2dSprite, true);
                SetGO(itemIcon);
                SetGO(resourceIcon);
                break;
            case DisplayTypeEum.UISprite:
                SetGO(ui2dSprite);
                SetGO(itemIcon);
                SetGO(resourceIcon, true);
                break;
            case DisplayTypeEum.UITexture:
                SetGO(ui2dSprite);
                SetGO(itemIcon, true);
                SetGO(resourceIcon);
                break;
        }
    }

    /// <summary>
    /// Hides by default, and a null widget is skipped, so any of the three widgets may be left
    /// unassigned here.
    /// </summary>
    void SetGO(UIWidget widget, bool visable = false)
    {
        if (widget != null)
        {
 NGUITools.SetActive(widget.gameObject, visable);
        }
       
    }
}
