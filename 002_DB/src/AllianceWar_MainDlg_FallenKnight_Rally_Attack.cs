/*
 * Fills a rally slot for a march against a fallen-knight target. Setup finds the march, then the
 * entry with the same marchId in the alliance war manager's knight march list. From that entry it
 * fills the upper list with the march's target player, the lower list with the knight, and the
 * target slot with a fortress or city. Both list fills write into the one static
 * AllianceWar_MainDlg_RallyList.param before handing it to their list, so any field a fill leaves
 * unset carries over from the previous user. RefreshTime then drives the marching progress bar
 * from server time.
 */
using UnityEngine;
using DB;

public class AllianceWar_MainDlg_FallenKnight_Rally_Attack : AllianceWar_MainDlg_Rally_Slot
{
    public override void Setup(long marchId)
    {
        // IsDestroy is inherited; a slot already marked destroyed is left untouched.
        if (IsDestroy)
        {
            return;
        }

        // An unknown march id leaves the slot as it was, including the data.marchId that
        // RefreshTime reads.
        MarchData marchData = DBManager.inst.DB_March.Get(marchId);
        if (null != marchData)
        {
            data.marchId = marchId;
            // Every knight march is visited, but the lists and the target slot are filled only for
            // the entry whose marchId matches, so that entry's para_2 decides fortress or city.
            for (int i = 0; i < PlayerData.inst.allianceWarManager.knightMarches.Count; i++ )
            {
                AllianceWarManager.KnightWarData knightData = PlayerData.inst.allianceWarManager.knightMarches[i];
                if (PlayerData.inst.allianceWarManager.knightMarches[i].marchId == marchId)
                {
                    // The member count shown in the upper list is the knight entry's defenseCount,
                    // not a value from the march.
                    SetupAboveListByMarchData(marchData, marchData.targetUid, marchData.targetAllianceId, knightData.defenseCount);
                    SetupBelowListByMarchData(knightData);
                }
                else
                {
                    continue;
                }

                // The target is rendered on the SmallViewport layer, the same layer the fortress
                // march slots move their tile models to.
                panel.targetSlot.layerIndex = LayerMask.NameToLayer("SmallViewport");
                // A para_2 of event_fallen_knight_army selects the fortress view, found by the
                // march's target coordinate; if that coordinate has no fortress record, the target
                // slot is not set. Any other para_2 shows the march's target city.
                if (knightData.knightInfo.para_2 == "event_fallen_knight_army")
                {
                    AllianceFortressData fortressData = DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(marchData.targetLocation);
                    if (fortressData != null)
                    {
                        panel.targetSlot.SetFortress(fortressData.fortressId);
                    }
                }
                else
                {
                    panel.targetSlot.SetCity(marchData.targetCityId);
                }
                
            }
           
            // Runs once here so the bar is filled on first show. It runs even when no knight entry
            // matched.
            RefreshTime();

        }
    }

    /// <summary>
    /// The name becomes the alliance acronym in brackets followed by the user name with no space,
    /// so acronym ABC and name Bob give [ABC]Bob. With no alliance it is the bare name. canJoin
    /// true keeps the empty portrait frames visible.
    /// </summary>
    void SetupAboveListByMarchData(MarchData marchData, long uid, long allianceId, int memberCount)
    {
        
        UserData userData = DBManager.inst.DB_User.Get(uid);
        AllianceData allianceData = DBManager.inst.DB_Alliance.Get(allianceId);

        // Reset before the lookup because param is static and shared; without it, a missing user
        // would show the previous caller's portrait.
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
        AllianceWar_MainDlg_RallyList.param.canJoin = true;
        AllianceWar_MainDlg_RallyList.param.isAttack = true;
        AllianceWar_MainDlg_RallyList.param.rallyType = AllianceWar_MainDlg_RallyList.Params.RallyListType.MEMBER;
        panel.aboveList.Setup(AllianceWar_MainDlg_RallyList.param);
    }

    /// <summary>
    /// FALLEN_KNIGHT makes the rally list repeat the knight's icon in every filled frame instead of
    /// a placeholder. canJoin false hides the frames past the member count.
    /// </summary>
    void SetupBelowListByMarchData(AllianceWarManager.KnightWarData knightData)
    {
        if (null != knightData)
        {
            AllianceWar_MainDlg_RallyList.param.ownerName = knightData.knightInfo.LOC_Name;
            AllianceWar_MainDlg_RallyList.param.ownerPortrait = knightData.knightInfo.iconIndex;
        }

        AllianceWar_MainDlg_RallyList.param.memberCount = knightData.defenseCount;
        AllianceWar_MainDlg_RallyList.param.canJoin = false;
        AllianceWar_MainDlg_RallyList.param.isAttack = false;
        AllianceWar_MainDlg_RallyList.param.rallyType = AllianceWar_MainDlg_RallyList.Params.RallyListType.FALLEN_KNIGHT;
        panel.belowList.Setup(AllianceWar_MainDlg_RallyList.param);
    }

    /// <summary>
    /// While the march is an expedition, the progress is the elapsed seconds times
    /// oneOverTimeDuration. If that factor is 1/120 and 30 s have passed, the slider reads 0.25.
    /// </summary>
    protected override void RefreshTime()
    {
        MarchData marchData = DBManager.inst.DB_March.Get(data.marchId);
        if (marchData != null &&  marchData.IsExpedition)
        {
            panel.rallyProgress.gameObject.SetActive(true);
            panel.rallyProgressText.text = string.Format("{0} {1}", Utils.XLAT("war_rally_marching"), Utils.FormatTime(marchData.endTime - NetServerTime.inst.ServerTimestamp, false));
            panel.rallyProgress.value = (NetServerTime.inst.ServerTimestamp - marchData.startTime) * marchData.timeDuration.oneOverTimeDuration;
        }
        else
        {
            // When the march is missing or no longer an expedition, the bar hides and the war
            // manager's LoadDatas is called.
            panel.rallyProgress.gameObject.SetActive(false);
            PlayerData.inst.allianceWarManager.LoadDatas();
        }
    }
}
