/*
 * Decides and performs what using a bag item does. An instance is built from an item or shop id,
 * either string or int, and resolves the item and shop configs lazily, each through the other if
 * needed. UseItem runs NormalUse, which asks Check for a UseType from the static item config. That
 * type leads to one of three outcomes: consuming one item, offering a batch popup, or calling the
 * virtual CustomUse that subclasses override. Create is the factory that picks the subclass from
 * the item's Type.
 */
using System;
using I2.Loc;
using UI;

public class ItemBaseUse
{
    /// <summary>
    /// NormalUse branches on this; NotUse and Custom both fall through to its default branch.
    /// </summary>
    public enum UseType
    {
        NotUse,         //不可直接使用
        DirectlyUse,    //直接使用
        BatchUse,       //批量使用
        Custom          //自定义使用
    }
    /// <summary>
    /// Only the fields set by the constructor are filled; the two cached infos below are loaded on
    /// first access.
    /// </summary>
    private string item_id;
    private string shop_id;
    private int item_internal;
    private int shop_internal;
    private ItemStaticInfo _info;
    private ShopStaticInfo _shopInfo;

    /// <summary>
    /// With isShopItem the id names a shop entry, and item_internal is reset to 0, so Info has to
    /// go through ShopInfo.
    /// </summary>
    public ItemBaseUse(int id, bool isShopItem = false)
    {
        item_internal = id;
        if(isShopItem)
        {
            shop_internal = id;
            item_internal = 0;
        }
    }

    /// <summary>
    /// Same split for string ids; with isShopItem the item id is emptied so Info resolves through
    /// the shop entry.
    /// </summary>
    public ItemBaseUse(string id, bool isShopItem = false)
    {
        item_id = id;
        if (isShopItem)
        {
            shop_id = id;
            item_id = string.Empty;
        }
    }

    /// <summary>
    /// Looked up once and cached. A later source overrides an earlier one, so a string item id wins
    /// over an int one, and the shop entry's item is used only when neither gave a result. If
    /// nothing matches it stays null and is retried on the next call.
    /// </summary>
    public ItemStaticInfo Info
    {
        get
        {
            if(_info == null)
            {
                if(item_internal > 0)
                {
                    _info = ConfigManager.inst.DB_Items.GetItem(item_internal);
                }
                if (!string.IsNullOrEmpty(item_id))
                {
                    _info = ConfigManager.inst.DB_Items.GetItem(item_id);
                }
                if (_info == null && ShopInfo != null)
                {
                    _info = ConfigManager.inst.DB_Items.GetItem(ShopInfo.Item_InternalId);
                }
            }
            return _info;
        }
    }

    /// <summary>
    /// Shop ids are tried first. Failing those, the shop entry is searched by the item's internal
    /// id, resolving a string item id through the item table first. It never reads Info, so the two
    /// properties do not call each other in a loop.
    /// </summary>
    public ShopStaticInfo ShopInfo
    {
        get
        {
            if(_shopInfo == null)
            {
                if (!string.IsNullOrEmpty(shop_id))
                {
                    _shopInfo = ConfigManager.inst.DB_Shop.GetShopData(shop_id);
                }
                if (shop_internal > 0)
                {
                    _shopInfo = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(shop_internal);
                }
                if (_shopInfo == null)
                {
                    if (item_internal > 0)
                    {
                        _shopInfo = ConfigManager.inst.DB_Shop.GetShopInfoByItemInternalId(item_internal);
                    }
                    if (!string.IsNullOrEmpty(item_id))
                    {
                        // Requires item_id to exist in the item table, since internalId is read
                        // without a null check.
                        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(item_id);
                        _shopInfo = ConfigManager.inst.DB_Shop.GetShopInfoByItemInternalId(info.internalId);
                    }
                }
            }
            return _shopInfo;
        }
    }
    /// <summary>
    /// AllianceTeleportUse, CityBuffUse and DragonRenameUse override CustomUse rather than this
    /// method, so their behavior is reached through NormalUse.
    /// </summary>
    public virtual void UseItem(Action<bool, object> resultHandler = null)
    {
        NormalUse(resultHandler);
    }

    protected void NormalUse(Action<bool, object> resultHandler = null)
    {
        // Classification comes from the static item config, not from stock; Info must resolve, or
        // this line throws.
        UseType type = Check(Info.internalId);
        switch (type)
        {
            case UseType.DirectlyUse:
                DirectlyUse(resultHandler);
                break;
            case UseType.BatchUse:
                // With more than one in stock, the player picks an amount in ItemUseOrBuyPopup and
                // resultHandler is not passed on. With 0 or 1 in stock, a single item is used at
                // once. Example: 3 owned opens the popup, 1 owned uses it directly.
                if (Count > 1)
                {
                    ItemUseOrBuyPopup.Parameter data = new ItemUseOrBuyPopup.Parameter();
                    data.item_id = this.Info.internalId;
                    UIManager.inst.OpenPopup("ItemUseOrBuyPopup", data);
                }
                else
                {
                    ItemBag.Instance.UseItem(Info.internalId, 1, null, resultHandler);
                }
                break;
            // Reached for Custom and also for NotUse, so whether a non-usable item does anything
            // depends on the subclass's CustomUse.
            default:
                CustomUse(resultHandler);
                break;
        }
    }

    /// <summary>
    /// Always consumes exactly one item; shared by NormalUse and by subclasses after their own
    /// confirmation.
    /// </summary>
    protected void DirectlyUse(Action<bool, object> resultHandler = null)
    {
        ItemBag.Instance.UseItem(Info.internalId, 1, null, resultHandler);
    }

    /// <summary>
    /// 库存数量
    /// </summary>
    private int Count
    {
        get
        {
            return ItemBag.Instance.GetItemCount(Info.internalId);
        }
    }

    /// <summary>
    /// Empty here, so plain ItemBaseUse instances take no action for Custom or NotUse.
    /// </summary>
    protected virtual void CustomUse(Action<bool, object> resultHandler = null)
    {   
    }

    /// <summary>
    /// Picks the subclass from the item's Type; a shop id is first mapped to its shop entry's item.
    /// Every instance is built from the item internal id with isShopItem false, so it never needs
    /// ShopInfo to find Info. Each Type mapped to a subclass here is classified Custom by Check,
    /// which is how that subclass's CustomUse gets called.
    /// </summary>
    public static ItemBaseUse Create(int id, bool isShopItem = false)
    {
        // For a shop item this first lookup treats the shop id as an item id; its result is
        // replaced just below.
        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(id);
        if(isShopItem)
        {
            ShopStaticInfo shopInfo = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(id);
            info = ConfigManager.inst.DB_Items.GetItem(shopInfo.Item_InternalId);
        }
        ItemBaseUse use = null;
        switch (info.Type)
        {
            case ItemBag.ItemType.peaceshield:
            case ItemBag.ItemType.antiscout:
            case ItemBag.ItemType.gatherspeed:
            case ItemBag.ItemType.marchsize:
            case ItemBag.ItemType.attack:
            case ItemBag.ItemType.defense:
            case ItemBag.ItemType.upkeepreduction:
                use = new CityBuffUse(info.internalId);
                break;
            case ItemBag.ItemType.randomteleport:
                use = new RandomTeleportUse(info.internalId);
                break;
            case ItemBag.ItemType.player_rename:
                use = new PlayerRenameUse(info.internalId);
                break;
            case ItemBag.ItemType.alliance_rename:
                use = new AllianceRenameUse(info.internalId);
                break;
            case ItemBag.ItemType.dragonrename:
                use = new DragonRenameUse(info.internalId);
                break;
            case ItemBag.ItemType.allianceteleport:
                use = new AllianceTeleportUse(info.internalId);
                break;
            case ItemBag.ItemType.wish_well_gem:
                use = new WishWellGemUse(info.internalId);
                break;
            case ItemBag.ItemType.megaphone:
                use = new MegaphoneUse(info.internalId);
                break;
            default:
                use = new ItemBaseUse(info.internalId);
                break;
        }
        return use;
    }

    /// <summary>
    /// Returns NotUse for items flagged as not usable and for any Type not listed; vip alone is
    /// DirectlyUse.
    /// </summary>
    public static UseType Check(int item_id)
    {
        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(item_id);
        UseType type = UseType.NotUse;
        if (!info.CanUse)
        {
            return type;
        }
        switch (info.Type)
        {
            case ItemBag.ItemType.upkeepreduction:
            case ItemBag.ItemType.peaceshield:
            case ItemBag.ItemType.antiscout:
            case ItemBag.ItemType.gatherspeed:
            case ItemBag.ItemType.player_rename:
            case ItemBag.ItemType.alliance_rename:
            case ItemBag.ItemType.dragonrename:
            case ItemBag.ItemType.wish_well_gem:
            case ItemBag.ItemType.allianceteleport:
            case ItemBag.ItemType.megaphone:
            case ItemBag.ItemType.marchsize:
            case ItemBag.ItemType.attack:
            case ItemBag.ItemType.defense:
            case ItemBag.ItemType.randomteleport:
                type = UseType.Custom;
                break;
            case ItemBag.ItemType.vip:
                type = UseType.DirectlyUse;
                break;
            case ItemBag.ItemType.energy:
            case ItemBag.ItemType.vippoint:
            case ItemBag.ItemType.lordexp:
            case ItemBag.ItemType.dragonexp:
            case ItemBag.ItemType.dragondark:
            case ItemBag.ItemType.dragonlight:
            case ItemBag.ItemType.gold:
            case ItemBag.ItemType.buildqueue:
            case ItemBag.ItemType.steel:
            case ItemBag.ItemType.food:
            case ItemBag.ItemType.wood:
            case ItemBag.ItemType.ore:
            case ItemBag.ItemType.silver:
            case ItemBag.ItemType.chest:
            case ItemBag.ItemType.casino:
                type = UseType.BatchUse;
                break;
            default:
                break;
        }
        return type;
    }
}
