/*
 * Boss rally slot. The lower list shows the boss under its localized name and image, with no join
 * option. The target view shows the boss for the rally id on the SmallViewport layer.
 */
using UnityEngine;
using UI;

public class AllianceWar_MainDlg_Bose_Rally_Attack : AllianceWar_MainDlg_Rally_Slot
{
    #region View Methods
    protected override void SetupBelowList(DB.RallyData rallyData, long uid, long allianceId, int memberCount)
    {
        ConfigGveBossData bossData = ConfigManager.inst.DB_GveBoss.GetData(rallyData.bossId);
        AllianceWar_MainDlg_RallyList.param.ownerName = I2.Loc.ScriptLocalization.Get(bossData.name, false);
        AllianceWar_MainDlg_RallyList.param.rallyType = AllianceWar_MainDlg_RallyList.Params.RallyListType.BOSS;
        AllianceWar_MainDlg_RallyList.param.bossIcon = bossData.ImagePath;
        AllianceWar_MainDlg_RallyList.param.canJoin = false;
        // The member count is fixed at 1, whatever memberCount is passed in.
        AllianceWar_MainDlg_RallyList.param.memberCount = 1;
        panel.belowList.Setup(AllianceWar_MainDlg_RallyList.param);
    }

    protected override void SetupTargetSlot(DB.RallyData rallyData)
    {
        panel.targetSlot.layerIndex = LayerMask.NameToLayer("SmallViewport");
        panel.targetSlot.SetBoss(rallyData.rallyId);
    }
    #endregion
}
