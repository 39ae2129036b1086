/*
 * Each frame, gives a teleport effect a sorting layer that matches its vertical place on the PVP
 * map. Dividing by tileMapScale converts the position into map units; with a scale of 0.5, a y of
 * 3 becomes 6. Effects outside the map's clip viewport keep their last layer.
 */
using UnityEngine;

public class TeleportVFX : MonoBehaviour {
    void Update()
    {
        Rect viewport = PVPSystem.inst.Map.GetClipViewport();
        float worldScale = 1f / GameEngine.Instance.tileMapScale;
        Vector3 worldPos = worldScale * this.transform.position;
        // Passing true lets the rectangle test accept a viewport with negative width or height.
        if (viewport.Contains(worldPos, true))
        {
            UpdateVFXSortingOrder(viewport, worldPos.y, 2f);
        }
    }

    private void UpdateVFXSortingOrder(Rect viewport, float py, float ySize)
    {
        int sortingTurnIndex = PVPTile.CalculateSortingLayerIndex(viewport, py, ySize);

        // Only the first modifier found among the children is updated; without one, nothing
        // changes.
        RendererSortingLayerIdModifier mod = base.gameObject.GetComponentInChildren<RendererSortingLayerIdModifier>();
        if (mod != null)
        {
            mod.SortingLayerName = PVPTile.GetSortingLayerName(sortingTurnIndex);
        }
    }
}
