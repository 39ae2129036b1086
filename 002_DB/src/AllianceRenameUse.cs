/*
 * Adds only two constructors to ItemBaseUse, so using it follows the inherited base behavior
 * unchanged.
 */
using I2.Loc;

public class AllianceRenameUse : ItemBaseUse
{
    public AllianceRenameUse(int id, bool isShopItem = false) : base(id, isShopItem)
    {

    }

    public AllianceRenameUse(string id, bool isShopItem = false) : base(id, isShopItem)
    {

    }
}
