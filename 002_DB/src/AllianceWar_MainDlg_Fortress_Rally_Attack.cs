/*
 * Adapts the rally slot for a rally against an alliance fortress. The lower list is named after
 * the fortress's owner and is typed FORTRESS, not joinable and showing defender placeholder icons.
 * The target slot shows the fortress given by the rally's fortressId. The list fill goes through
 * the static AllianceWar_MainDlg_RallyList.param, so its values are shared with every other
 * caller.
 */
using UnityEngine;
using DB;

public class AllianceWar_MainDlg_Fortress_Rally_Attack : AllianceWar_MainDlg_Rally_Slot
{
    protected override void SetupBelowList(RallyData rallyData, long uid, long allianceId, int memberCount)
    {
        // The base call runs first, so each field assigned below overrides whatever it left in
        // param. ownerPortrait and bossIcon stay as they were after it.
        base.SetupBelowList(rallyData, uid, allianceId, memberCount);

        if (rallyData != null)
        {
            AllianceFortressData fortressData = DBManager.inst.DB_AllianceFortress.Get(rallyData.fortressId);
            if (fortressData != null)
            {
                // An owning player gives "[ACR] player"; an unowned fortress gives "[ACR] name",
                // with a localized fallback for an empty name. A missing fortress or owner user
                // leaves ownerName as the base call left it.
                if (fortressData.OwnerUid != 0)
                {
                    UserData owner = DBManager.inst.DB_User.Get(fortressData.OwnerUid);
                    if (owner != null)
                    {
                        AllianceData alliance = DBManager.inst.DB_Alliance.Get(fortressData.OwnerAllianceID);
                        if (alliance != null)
                        {
                            AllianceWar_MainDlg_RallyList.param.ownerName = string.Format("[{0}] {1}", alliance.allianceAcronym, owner.userName);
                        }
                        else
                        {
                            AllianceWar_MainDlg_RallyList.param.ownerName = owner.userName;
                        }
                    }
                }
                else
                {
                    AllianceData alliance = DBManager.inst.DB_Alliance.Get(fortressData.OwnerAllianceID);
                    if (alliance != null)
                    {
                        AllianceWar_MainDlg_RallyList.param.ownerName = string.Format("[{0}] {1}", alliance.allianceAcronym,
                            string.IsNullOrEmpty(fortressData.Name) ? Utils.XLAT("alliance_fortress") : fortressData.Name);
                    }
                    else
                    {
                        AllianceWar_MainDlg_RallyList.param.ownerName = string.IsNullOrEmpty(fortressData.Name) ? Utils.XLAT("alliance_fortress_name") : fortressData.Name;
                    }
                }
            }
        }

        AllianceWar_MainDlg_RallyList.param.memberCount = memberCount;
        AllianceWar_MainDlg_RallyList.param.canJoin = false;
        // isAttack false makes the rally list fill frames 1 and up with the defender icon. canJoin
        // false hides the frames past the member count.
        AllianceWar_MainDlg_RallyList.param.isAttack = false;
        AllianceWar_MainDlg_RallyList.param.rallyType = AllianceWar_MainDlg_RallyList.Params.RallyListType.FORTRESS;
        panel.belowList.Setup(AllianceWar_MainDlg_RallyList.param);
    }

    protected override void SetupTargetSlot(RallyData rallyData)
    {
        if (rallyData != null)
        {
            AllianceFortressData fortressData = DBManager.inst.DB_AllianceFortress.Get(rallyData.fortressId);

            // The layer is set whenever rallyData exists, even when the fortress lookup fails and
            // no fortress is shown.
            panel.targetSlot.layerIndex = LayerMask.NameToLayer("SmallViewport");
            if (fortressData != null)
            {
                panel.targetSlot.SetFortress(fortressData.fortressId);
            }
        }
    }
}
