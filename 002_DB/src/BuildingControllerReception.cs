/*
 * Adds a sign-in button to the reception's ring. Selecting the building plays a sign-in sound and
 * opens the sign-in popup.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using UI;

public class BuildingControllerReception:BuildingControllerNew
{
    private void Start()
    {
        onBuildingSelected += OnBuildingSelected;
    }

    public override void AddActionButton(ref List<CityCircleBtnPara> ftl)
    {
        base.AddActionButton(ref ftl);

        ftl.Add(CCBPair["sign"]);
    }

    private void OnBuildingSelected(bool CanMove, bool CanDeconstruct, bool CanUpgrade, bool CanTrainTroops, bool CanPVEFight
            , bool CanResearch, bool CanHospital, bool CanRally, bool CanReinforce, bool CanTrade, bool CanHero
            , bool CanWatchtower, bool CanDefense, bool IsParadeGround)
    {
        // All the selection flags are ignored, so every selection plays the sound and opens the
        // popup.
        AudioManager.Instance.StopAndPlaySound("sfx_city_click_signin_rewards");

        UIManager.inst.OpenPopup("Sign/SignPopup", null);
        return;
    }
}
