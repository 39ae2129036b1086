/*
 * Loads an info board prefab asynchronously under boardRoot, gives it a scrolling title key and
 * then unloads the asset. Selecting the building opens the FAQ view, except when running in the
 * editor.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingControllerHelpShift : BuildingControllerNew
{
    private const string path = "Prefab/City/InfoBoard";
    public Transform boardRoot;

    private void Start()
    {
        onBuildingSelected += OnBuildingSelected;
        AssetManager.Instance.LoadAsync(path, (obj, ret) =>
        {
            var instance = Utils.DuplicateGOB(obj as GameObject, boardRoot);
            var board = instance.GetComponent<InfoBoard>();
            board.Init("help_board_scrolling_title");
            // The asset is unloaded once the board instance under boardRoot is set up.
            AssetManager.Instance.UnLoadAsset(path);
        });
    }

    public override void AddActionButton(ref List<CityCircleBtnPara> ftl)
    {
        base.AddActionButton(ref ftl);
    }

    void OnBuildingSelected(bool CanMove, bool CanDeconstruct, bool CanUpgrade, bool CanTrainTroops, bool CanPVEFight
            , bool CanResearch, bool CanHospital, bool CanRally, bool CanReinforce, bool CanTrade, bool CanHero
            , bool CanWatchtower, bool CanDefense, bool IsParadeGround
            )
    {
        // In the editor a selection does nothing, so the FAQ call is made only in player builds.
        if (Application.isEditor)
        {
            return;
        }
        AccountManager.Instance.ShowFASQs();
    }
}
