/*
 * Gives the base march view its model, instantiated from the Gather_Walk troop prefab.
 */
using UnityEngine;

public class GatherView : MarchView {

    public override GameObject CreateModelFromResource()
    {
        return Object.Instantiate(AssetManager.Instance.HandyLoad("Prefab/TroopModels/Gather_Walk", null)) as GameObject;
    }
}
