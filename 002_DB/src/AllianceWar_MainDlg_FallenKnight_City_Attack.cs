/*
 * Replaces the left side of a march slot for fallen knight city attacks. When both the NPC config
 * for the march owner and the user record exist, it sets the NPC's localized name and builds the
 * left icon. The coordinates are always written as X and Y and stored in data.
 */
using UnityEngine;
using DB;
using I2.Loc;

public class AllianceWar_MainDlg_FallenKnight_City_Attack : AllianceWar_MainDlg_March_Slot
{
    #region View Methods
    protected override void SetLeftItems(MarchData marchData, UserData userData, Coordinate location)
    {
        var info = ConfigManager.inst.DB_NPC.GetDataByUid(marchData.ownerUid);
        if (info!=null&&userData != null)
        {
            BuilderFactory.Instance.HandyBuild(this.panel.leftIcon, info.icon);
            panel.leftName.text = info.LOC_Name;
            BuilderFactory.Instance.HandyBuild(this.panel.leftIcon, userData.PortraitIconPath);
        }
        panel.leftLocation.text = string.Format("X:{0}, Y:{1}", location.X, location.Y);
        data.leftLocation = location;
    }
    #endregion
}
