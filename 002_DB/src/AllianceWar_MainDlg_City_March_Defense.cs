/*
 * Mirrors the inherited layout for defense: the targeted user and location go on the left, and the
 * march owner and origin on the right. OnSecond with the current server time then fills the timer
 * at once. Nothing changes if the march record is missing.
 */
using UnityEngine;

public class AllianceWar_MainDlg_City_March_Defense : AllianceWar_MainDlg_March_Slot
{
    #region View Methods
    public override void Setup(long marchId)
    {
        DB.MarchData marchData = DB.DBManager.inst.DB_March.Get(marchId);
        if (marchData != null)
        {
            data.marchId = marchId;
            SetLeftItems(marchData, DB.DBManager.inst.DB_User.Get(marchData.targetUid), marchData.targetLocation);
            SetRightItems(marchData, DB.DBManager.inst.DB_User.Get(marchData.ownerUid), marchData.ownerLocation);
            OnSecond(NetServerTime.inst.ServerTimestamp);
        }
    }
    #endregion
}
