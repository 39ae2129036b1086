/*
 * Gives the base march view its model, from the same Scout_Walk prefab the base class loads.
 */
using UnityEngine;

public class ScoutView : MarchView {

    public override GameObject CreateModelFromResource() {
        return Object.Instantiate(AssetManager.Instance.HandyLoad("Prefab/TroopModels/Scout_Walk", null)) as GameObject;
    }
}
