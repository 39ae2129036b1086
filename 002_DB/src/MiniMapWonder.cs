/*
 * Keeps a mini-map marker placed at tile X, Y on its controller's kingdom area. The position is
 * converted with kingdom 0 and the area's current scale. ExecuteInEditMode lets Update place
 * markers in the editor as well.
 */
using UnityEngine;
using C2;

[ExecuteInEditMode]
public class MiniMapWonder : MonoBehaviour
{
    public MiniMapController m_MiniMapController;

    public int X;
    public int Y;

    public Vector3 GetWorldPoint()
    {
        if (m_MiniMapController != null)
        {
            var scale = m_MiniMapController.KingdomArea.transform.localScale;
            return MiniMapController.ConvertKXYToWorldPoint(new Coordinate(0, X, Y), new Vector2(scale.x, scale.y));
        }
        // Without a controller there is no area to measure against, so the origin is returned.
        return Vector3.zero;
    }

    void Update()
    {
        if (null != m_MiniMapController)
        {

            var scale = m_MiniMapController.KingdomArea.transform.localScale;

            var local = MiniMapController.ConvertKXYToWorldPoint(new Coordinate(0, X, Y), new Vector2(scale.x, scale.y));
            // Z is forced to 0 so the marker stays on the map plane.
            transform.localPosition = new Vector3(local.x, local.y, 0);
        }
    }
}
