/*
 * Shows a rally aimed at an alliance fortress, seen from the defending side. Setup needs both the
 * rally record and the war manager's entry for the same id. It fills the upper list with the
 * target, named after the fortress owner, and the lower list with the rallying player. It then
 * sets the target slot to the fortress and refreshes the timer. Both lists are typed FORTRESS and
 * show defender icons; only the upper one is joinable. Each list fill writes the shared static
 * param just before its own Setup call.
 */
using UnityEngine;
using DB;

public class AllianceWar_MainDlg_Fortress_Rally_Defense : AllianceWar_MainDlg_Rally_Slot
{
    public override void Setup(long rallyId)
    {
        // A slot already marked destroyed is skipped.
        if (IsDestroy)
        {
            return;
        }

        RallyData rallyData = DBManager.inst.DB_Rally.Get(rallyId);
        AllianceWarManager.WarData warData = PlayerData.inst.allianceWarManager.GetData(rallyId);

        // If either lookup fails, the slot is not changed, including data.rallyId.
        if (rallyData != null && warData != null)
        {
            data.rallyId = rallyId;
            // Counts come from the war manager entry, not from the rally: defenseCount for the
            // upper list and rallyCount for the lower one.
            SetupAboveList(rallyData, rallyData.targetUid, rallyData.targetAllianceId, warData.defenseCount);
            SetupBelowList(rallyData, rallyData.ownerUid, rallyData.ownerAllianceId, warData.rallyCount);
            // The target slot is set after both lists; it does not touch param.
            SetupTargetSlot(rallyData);
            RefreshTime();
        }
    }

    protected override void SetupAboveList(RallyData rallyData, long uid, long allianceId, int memberCount)
    {
        // The base fills param first. The fortress-based name below then replaces ownerName only
        // when the fortress record exists and, for an owned fortress, the owner user is loaded.
        base.SetupAboveList(rallyData, uid, allianceId, memberCount);
        if (rallyData != null)
        {
            AllianceFortressData fortressData = DBManager.inst.DB_AllianceFortress.Get(rallyData.fortressId);
            if (fortressData != null)
            {
                // OwnerUid 0 takes the alliance and fortress-name branch; otherwise the owning
                // player's name is used.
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
        // canJoin true shows the frames past the member count as empty join slots when there are
        // fewer than six defenders.
        AllianceWar_MainDlg_RallyList.param.canJoin = true;
        AllianceWar_MainDlg_RallyList.param.isAttack = false;
        AllianceWar_MainDlg_RallyList.param.rallyType = AllianceWar_MainDlg_RallyList.Params.RallyListType.FORTRESS;
        panel.aboveList.Setup(AllianceWar_MainDlg_RallyList.param);
    }

    /// <summary>
    /// Does not call the base. It builds the rallying player's name as "[ACR]name" with no space,
    /// and resets ownerPortrait to 0 first so a missing user does not inherit the upper list's
    /// portrait.
    /// </summary>
    protected override void SetupBelowList(RallyData rallyData, long uid, long allianceId, int memberCount)
    {
        UserData userData = DBManager.inst.DB_User.Get(uid);
        AllianceData allianceData = DBManager.inst.DB_Alliance.Get(allianceId);

        AllianceWar_MainDlg_RallyList.param.ownerPortrait = 0;
        if (userData != null)
        {
            if (allianceData != null)
            {
                AllianceWar_MainDlg_RallyList.param.ownerName = string.Format("[{0}]{1}", allianceData.allianceAcronym, userData.userName);
            }
            else
            {
                AllianceWar_MainDlg_RallyList.param.ownerName = userData.userName;
            }

            AllianceWar_MainDlg_RallyList.param.ownerPortrait = userData.portrait;
        }

        AllianceWar_MainDlg_RallyList.param.memberCount = memberCount;
        // Not joinable, so the frames past rallyCount are hidden.
        AllianceWar_MainDlg_RallyList.param.canJoin = false;
        AllianceWar_MainDlg_RallyList.param.isAttack = false;
        AllianceWar_MainDlg_RallyList.param.rallyType = AllianceWar_MainDlg_RallyList.Params.RallyListType.FORTRESS;
        panel.belowList.Setup(AllianceWar_MainDlg_RallyList.param);
    }

    protected override void SetupTargetSlot(RallyData rallyData)
    {
        if (rallyData != null)
        {
            AllianceFortressData fortressData = DBManager.inst.DB_AllianceFortress.Get(rallyData.fortressId);

            // The layer is set whenever rallyData exists; a failed fortress lookup leaves the
            // slot's fortress unset.
            panel.targetSlot.layerIndex = LayerMask.NameToLayer("SmallViewport");
            if (fortressData != null)
            {
                panel.targetSlot.SetFortress(fortressData.fortressId);
            }
        }
    }
}
