/*
 * Gives the base march view its model, instantiated from the Trade_Walk troop prefab.
 */
using UnityEngine;

public class TradeView : MarchView {

    public override GameObject CreateModelFromResource(){
        return Object.Instantiate(AssetManager.Instance.HandyLoad("Prefab/TroopModels/Trade_Walk", null)) as GameObject;
    }
}
