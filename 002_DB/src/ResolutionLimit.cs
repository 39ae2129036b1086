/*
 * On screens wider than MaxAspectRation, pulls a UISprite's left and right anchors inward by equal
 * amounts.
 */
using UnityEngine;

public class ResolutionLimit : MonoBehaviour
{
    public float MaxAspectRation = 1.6f; // try 1.6 for iPads
    
    void Awake() {
        float aspectRatio = (float)Screen.width / (float)Screen.height;
        if (UI.UIManager.inst == null || UI.UIManager.inst.uiRoot == null || aspectRatio <= MaxAspectRation)
        {
            return;
        }

        UISprite sprite = GetComponent<UISprite>();
        if (sprite != null)
        {
            // Example: a 2400x1080 screen gives 2.222; minus 1.6 is 0.622; times an activeHeight
            // of 720 is 448, so each anchor moves 224 units inward.
            float offset = (aspectRatio - MaxAspectRation) * UI.UIManager.inst.uiRoot.activeHeight;
            int uiOffset = Mathf.CeilToInt(offset * 0.5f);

            sprite.leftAnchor.absolute += uiOffset;
            sprite.rightAnchor.absolute -= uiOffset;
        }
    }
}
