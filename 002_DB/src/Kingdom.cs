/*
 * Kingdom describes one kingdom area by ID, pixel rectangle and background prefab name, and hands
 * its drawing to a KingdomView created on the first cull. Its world origin is derived from the
 * rectangle's top-left corner and cached until Dimension is set again. KingdomAgent stores the
 * latest viewport and, on the next CullAndShow after a change, passes it to every kingdom in
 * PVPMapData.Kingdoms; its Dispose releases the views of all of them.
 */
using UnityEngine;

public class Kingdom
{
    public int ID { get { return m_ID; } }
    public Rect Dimension
    {
        get { return m_Dimension; }
        set { m_Dimension = value; m_OriginChanged = true; }
    }

    public string PrefabName { get { return m_PrefabName; } }

    /// <summary>
    /// Recomputes the cached origin only when Dimension has changed since the last call.
    /// </summary>
    public WorldCoordinate GetOrigin()
    {
        if (m_OriginChanged)
        {
            m_Origin = PVPMapData.ConvertPixelPositionToWorldCoordinate(
                new Vector2(m_Dimension.x, m_Dimension.y));
            m_OriginChanged = false;
        }
        return m_Origin;
    }

    /// <summary>
    /// location is in world tile units; it is inside when its offset from the kingdom origin lies
    /// in [0, TilesPerKingdom) on both axes.
    /// </summary>
    public bool Contains(WorldCoordinate location)
    {
        int countX = (int)PVPMapData.TilesPerKingdom.x;
        int countY = (int)PVPMapData.TilesPerKingdom.y;

        var origin = GetOrigin();
        var offx = location.X - origin.X;
        var offy = location.Y - origin.Y;
        return 0 <= offx && offx < countX && 0 <= offy && offy < countY;
    }

    public void CullAndShow(Rect viewport)
    {
        if(m_KingdomView == null)
        {
            m_KingdomView = new KingdomView(this);
        }
        m_KingdomView.CullAndShow(viewport);
    }

    public void Dispose()
    {
        if(m_KingdomView != null)
        {
            m_KingdomView.Dispose();
            m_KingdomView = null;
        }
    }

    public Kingdom(int ID, Rect dimension, string prefabName)
    {
        m_ID = ID;
        m_Dimension = dimension;
        m_PrefabName = prefabName;
    }

    /// <summary>
    /// Read by KingdomView to choose between hiding and showing the mask.
    /// </summary>
    public bool Available = true;

    private int m_ID = 0;
    private Rect m_Dimension = new Rect();
    private WorldCoordinate m_Origin = new WorldCoordinate();
    private KingdomView m_KingdomView = null;
    /// <summary>
    /// Starts true so the first GetOrigin call computes the origin.
    /// </summary>
    private bool m_OriginChanged = true;
    private string m_PrefabName = string.Empty;


}

public class KingdomAgent
{
    public KingdomAgent()
    {

    }

    public void UpdateViewport(Rect viewport)
    {
        m_Viewport = viewport;
        m_ViewportChanged = true;
    }
    
    public void CullAndShow()
    {
        if (m_ViewportChanged)
        {
            foreach (var item in PVPMapData.Kingdoms)
            {
                var kingdom = item.Value;
                kingdom.CullAndShow(m_Viewport);
            }
            m_ViewportChanged = false;
        }
    }

    public void Dispose()
    {
        foreach(var item in PVPMapData.Kingdoms)
        {
            var kingdom = item.Value;
            kingdom.Dispose();
        }
    }

    private Rect m_Viewport = new Rect();
    private bool m_ViewportChanged = false;

}
