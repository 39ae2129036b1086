/*
 * Using this item opens the dragon rename popup without parameters; CustomUse itself consumes no
 * item.
 */
using System;
using I2.Loc;
using UI;

public class DragonRenameUse : ItemBaseUse
{
    public DragonRenameUse(int id, bool isShopItem = false) : base(id, isShopItem)
    {

    }

    public DragonRenameUse(string id, bool isShopItem = false) : base(id, isShopItem)
    {

    }

    protected override void CustomUse(System.Action<bool, object> resultHandler)
    {
        UIManager.inst.OpenPopup("Dragon/DragonRenamePopup", null);
    }
}
