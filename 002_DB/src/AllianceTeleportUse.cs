/*
 * Using this item is only a confirmation step. A two-button message box opens, and only its yes
 * button starts the alliance-mode teleport invite through TeleportManager.
 */
using I2.Loc;
using UI;

public class AllianceTeleportUse : ItemBaseUse
{
    public AllianceTeleportUse(int id, bool isShopItem = false) : base(id, isShopItem)
    {

    }

    public AllianceTeleportUse(string id, bool isShopItem = false) : base(id, isShopItem)
    {

    }

    protected override void CustomUse(System.Action<bool, object> resultHandler)
    {
        //仅做二次确认
        MessageBoxWith2Buttons.Parameter confData = new MessageBoxWith2Buttons.Parameter();
        confData.title = ScriptLocalization.Get("alliance_teleport_uppercase_title", false);
        confData.content = ScriptLocalization.Get("alliance_teleport_confirm_use_description", false);
        // Only the yes path reaches TeleportManager; with noCallback null, choosing no runs no
        // game code here.
        confData.yesCallback = OnUseAllianceTeleport;
        confData.noCallback = null;
        UIManager.inst.OpenPopup("MessageBoxWith2Buttons", confData);
    }
    
    public static void OnUseAllianceTeleport()
    {
        TeleportManager.Instance.OnInviteTeleport(TeleportMode.ALLIANCE_TELEPORT);
    }
}
