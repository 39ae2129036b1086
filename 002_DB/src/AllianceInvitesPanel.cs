/// <summary>
/// Row describing one alliance with its shield sprite, tag, name, level, member count and power,
/// plus accept, deny, revoke and message buttons. It only stores the alliance id given to
/// SetDetails and passes it to whichever callback the owner assigned. A button whose callback is
/// unset does nothing.
/// </summary>
public class AllianceInvitesPanel : UnityEngine.MonoBehaviour 
{
    public UISprite mAllianceIcon = null;
    public UILabel mAllianceTAG = null;
    public UILabel mAllianceName = null;
    public UILabel mAllianceLevel = null;
    public UILabel mMembers = null;
    public UILabel mAlliancePower = null;
    public UILabel mAllianceGiftLevel = null;
    public UILabel mMessage = null;

    // Call backs
    public System.Action<int> onInviteAcceptPressed;
    public System.Action<int> onInviteDenyPressed;
    public System.Action<int> onRevokeBtnPressed;
    public System.Action<int> onMessageBtnPressed;

    // Local variables..
    private int _allianceID = -1;

    public void SetDetails(int allianceID, int allianceIcon, string tag, string name, int level, int members, int maxMembers, long power, int giftLevel, string message)
                          
    {
       
        _allianceID = allianceID;
        // The shield sprite is picked by number: icon 4 selects "shield_4".
        mAllianceIcon.spriteName = "shield_" + allianceIcon.ToString();
        mAllianceTAG.text = "(" + tag + ")";
        mAllianceName.text = name;
        mAllianceLevel.text = I2.Loc.ScriptLocalization.Get("id_level", false) + " " + level.ToString();
        // Members show as count over capacity after the localized label, so 12 of 50 gives the
        // label followed by "12/50".
        mMembers.text = I2.Loc.ScriptLocalization.Get("alliance_members", false) + members.ToString() + "/" + maxMembers.ToString();
        // Power is shown with thousands grouping.
        mAlliancePower.text = Utils.FormatThousands(power.ToString());
       
        
    }

    // Get the current Alliance ID..
    public int GetID()
    {
        return _allianceID;
    }
    public void OnAcceptBtnPressed()
    {
        if (onInviteAcceptPressed != null)
        {
            onInviteAcceptPressed(_allianceID);          
        }
    }

    public void OnDenyBtnPressed()
    {
        if (onInviteDenyPressed != null)
        {
            onInviteDenyPressed(_allianceID);
        }
    }

    public void OnRevokeBtnPressed()
    {
        if (onRevokeBtnPressed != null)
        {
           onRevokeBtnPressed(_allianceID);

         
        }
    }

    public void OnMessageBtnPressed()
    {
        if (onMessageBtnPressed != null)
        {
            onMessageBtnPressed(_allianceID);
        }
    }

    

}
