/*
 * Shows a kingdom's background quad while its rectangle overlaps the viewport and removes it when
 * it does not, choosing mask visibility from the kingdom's Available flag.
 */
using System;
using UnityEngine;

public class KingdomView
{
    public KingdomView(Kingdom kingdom)
    {
        m_Kingdom = kingdom;
    }

    public void CullAndShow(Rect viewport)
    {
        if (viewport.Overlaps(m_Kingdom.Dimension, true))
        {
            ShowBackground();
            if (m_Kingdom.Available)
                HideMask();
            else
                ShowMask();
        }
        else
        {
            HideMask();
            HideBackground();
        }
    }

    public void Dispose()
    {
        HideMask();
        HideBackground();

    }

    void ShowBackground()
    {
        // Spawns only when no quad exists yet and the PVP map object is present, so repeated culls
        // while in view do nothing.
        if (!m_Quad && PVPSystem.inst.Map)
        {
            m_Quad = PrefabManager.Instance.Spawn(m_Kingdom.PrefabName, PVPSystem.inst.Map.transform, Vector3.zero, Quaternion.Euler(0f, 0f, 0f), null);
            // Centres the quad on the kingdom: half a kingdom right of the rectangle's x and half
            // a kingdom below its y, since pixel y decreases downward.
            m_Quad.transform.localPosition = new Vector3(
                m_Kingdom.Dimension.x + 0.5f * PVPMapData.PixelsPerKingdom.x,
                m_Kingdom.Dimension.y - 0.5f * PVPMapData.PixelsPerKingdom.y,
                0f);
            // Scales the quad to the kingdom's full pixel size.
            m_Quad.transform.localScale = new Vector3(PVPMapData.PixelsPerKingdom.x, PVPMapData.PixelsPerKingdom.y);
        }
    }

    void HideBackground()
    {
        if (m_Quad != null)
        {
            PrefabManager.Instance.Destroy(m_Quad, true);
            m_Quad = null;
        }
    }

    void ShowMask()
    {

    }

    void HideMask()
    {

    }

    Kingdom m_Kingdom = null;
    GameObject m_Quad = null;
}
