/*
 * Rally slot seen from the defending side. Setup needs both the rally record and the war manager's
 * entry for the rally id. It fills the upper list with the defended target and its defense count,
 * the lower list with the rally owner and its rally count, then the target view and the timer.
 * Both lists write the shared static RallyList param before passing it on.
 */
using UnityEngine;

public class AllianceWar_MainDlg_City_Rally_Defense : AllianceWar_MainDlg_Rally_Slot
{
    #region View Methods
    public override void Setup(long rallyId)
    {
        // A destroyed slot is left alone, so late refreshes do nothing.
        if(IsDestroy)
        {
            return;
        }

        DB.RallyData rallyData = DB.DBManager.inst.DB_Rally.Get(rallyId);
        AllianceWarManager.WarData warData = PlayerData.inst.allianceWarManager.GetData(rallyId);

        if (rallyData != null && warData != null)
        {
            data.rallyId = rallyId;
            SetupAboveList(rallyData, rallyData.targetUid, rallyData.targetAllianceId, warData.defenseCount);
            SetupBelowList(rallyData, rallyData.ownerUid, rallyData.ownerAllianceId, warData.rallyCount);
            SetupTargetSlot(rallyData);
            RefreshTime();
        }
    }

    protected override void SetupAboveList(DB.RallyData rallyData, long uid, long allianceId, int memberCount)
    {
        DB.UserData userData = DB.DBManager.inst.DB_User.Get(uid);
        DB.AllianceData allianceData = DB.DBManager.inst.DB_Alliance.Get(allianceId);
        // The param object is shared across slots, so the portrait is reset first; without a user
        // record it stays 0 instead of keeping another slot's value.
        AllianceWar_MainDlg_RallyList.param.ownerPortrait = 0;

        if (userData != null)
        {
            if (allianceData != null)
            {
                // With an alliance record, the name gets the acronym in brackets; for example,
                // acronym XYZ and user Ann give [XYZ]Ann.
                AllianceWar_MainDlg_RallyList.param.ownerName = string.Format("[{0}]{1}", allianceData.allianceAcronym, userData.userName);
            }
            else
            {
                AllianceWar_MainDlg_RallyList.param.ownerName = userData.userName;
            }
            AllianceWar_MainDlg_RallyList.param.ownerPortrait = userData.portrait;
        }

        AllianceWar_MainDlg_RallyList.param.memberCount = memberCount;
        // The defending side can be joined. The attacking list below cannot, and it is flagged as
        // attack.
        AllianceWar_MainDlg_RallyList.param.canJoin = true;
        AllianceWar_MainDlg_RallyList.param.isAttack = false;
        AllianceWar_MainDlg_RallyList.param.rallyType = AllianceWar_MainDlg_RallyList.Params.RallyListType.MEMBER;

        panel.aboveList.Setup(AllianceWar_MainDlg_RallyList.param);
    }

    protected override void SetupBelowList(DB.RallyData rallyData, long uid, long allianceId, int memberCount)
    {
        DB.UserData userData = DB.DBManager.inst.DB_User.Get(uid);
        DB.AllianceData allianceData = DB.DBManager.inst.DB_Alliance.Get(allianceId);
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
        AllianceWar_MainDlg_RallyList.param.canJoin = false;
        AllianceWar_MainDlg_RallyList.param.isAttack = true;
        AllianceWar_MainDlg_RallyList.param.rallyType = AllianceWar_MainDlg_RallyList.Params.RallyListType.MEMBER;
        panel.belowList.Setup(AllianceWar_MainDlg_RallyList.param);

    }
    #endregion
}
