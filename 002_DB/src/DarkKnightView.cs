using UnityEngine;

public class DarkKnightView : MarchView {

    public override GameObject CreateModelFromResource(){
        return Object.Instantiate(AssetManager.Instance.HandyLoad("Prefab/TroopModels/Scout_Walk", null)) as GameObject;
    }

    /// <summary>
    /// Unlike the base Action, it clears the action flag and does not start an attack.
    /// </summary>
    public override void Action(int actionIndex, Vector3 deltaPos, float radius)
    {
        if (gameObject.activeSelf && animator != null)
        {
            animator.SetBool(ACTION_COMMANDER, false);
        }
    }
}
