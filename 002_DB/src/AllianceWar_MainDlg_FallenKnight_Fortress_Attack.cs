/*
 * Stay slot for a fallen knight attacking a fortress. Setup acts only when given a
 * StaySlotParameter. It fills the shared member list from the knight's war data (name, icon index,
 * and member count from para_1) and marks it as a non-joinable fallen knight attack. It then
 * points the target view at the fortress under the march's target coordinate and updates the
 * timers.
 */
using UnityEngine;

public class AllianceWar_MainDlg_FallenKnight_Fortress_Attack : AllianceWar_MainDlg_Stay_Slot
{
    #region Override Methods
    public override void Setup(long id, AllianceWar_MainDlg_Slot.SlotParameter param){

        StaySlotParameter p = param as StaySlotParameter;

        if(p !=null){
            data.marchId = id;
            DB.MarchData marchData = DB.DBManager.inst.DB_March.Get(id);
            AllianceWarManager.KnightWarData dataNear = PlayerData.inst.allianceWarManager.GetKnightWarData(id);
            if (dataNear != null)
            {
                AllianceWar_MainDlg_RallyList.param.ownerName = dataNear.knightInfo.LOC_Name;
                AllianceWar_MainDlg_RallyList.param.ownerPortrait = dataNear.knightInfo.iconIndex;
                AllianceWar_MainDlg_RallyList.param.memberCount = dataNear.knightInfo.para_1;
            }

            AllianceWar_MainDlg_RallyList.param.canJoin = false;
            AllianceWar_MainDlg_RallyList.param.isAttack = true;
            AllianceWar_MainDlg_RallyList.param.rallyType = AllianceWar_MainDlg_RallyList.Params.RallyListType.FALLEN_KNIGHT;
            panel.memberList.Setup(AllianceWar_MainDlg_RallyList.param);

            // A missing march or fortress leaves the target view without a fortress instead of
            // failing.
            DB.AllianceFortressData dbData = marchData != null ? DB.DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(marchData.targetLocation) : null;
            panel.targetSlot.layerIndex = LayerMask.NameToLayer("SmallViewport");
            if (dbData != null)
                panel.targetSlot.SetFortress(dbData.fortressId);

            OnSecond(NetServerTime.inst.ServerTimestamp);
        }
    }

    public void OnDetailClick()
    {
    }

    #endregion

}
