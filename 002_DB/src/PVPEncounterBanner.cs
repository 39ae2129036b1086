/*
 * Shows the name and level banner for world encounter and GVE camp tiles, with a circle placed to
 * the left of the name. UpdateUI stores the tile and fills the text, then flags the layout, and
 * the next Update repositions the circle and applies the vertical offset for GVE camps.
 */
using UnityEngine;

public class PVPEncounterBanner : SpriteBanner
{
    public UISpriteMesh m_Circle;

    TileType    m_TileType;
    long        m_ResourceId;
    int         m_Level;
    bool        m_UpdateAnchor = false;
    TileData    m_TileData;
    float       m_GveOffset = 0f;

    override public void UpdateUI(TileData tile)
    {
        // Skips all work when the tile type, resource id and level match the last update.
        if (m_TileType == tile.TileType && m_ResourceId == tile.ResourceId && m_Level == tile.Level)
            return;

        m_TileType = tile.TileType;
        m_ResourceId = tile.ResourceId;
        m_Level = tile.Level;
        m_TileData = tile;

        if (tile.TileType == TileType.Encounter)
        {
            // Encounter text comes from the world encounter config by resource id; a missing entry
            // logs an error with the tile location and leaves the previous text.
            var m_EncounterInfo = ConfigManager.inst.DB_WorldEncount.GetData(tile.ResourceId);
            if (m_EncounterInfo != null)
            {
                Level = m_EncounterInfo.level;
                Name = I2.Loc.ScriptLocalization.Get(m_EncounterInfo.Name);
            }
            else
            {
                D.error("Bad world encounter data! " + tile.Location);
            }
        }
        else if (tile.TileType == TileType.GveCamp)//GVE 野蛮人
        {
            Level = (tile.Level).ToString();//等级
            Name = I2.Loc.ScriptLocalization.Get("gve_tile_name");//界面要求名字写死
        }
        // The anchor is set even when neither branch matched, so the next Update still re-lays out
        // the banner.
        m_UpdateAnchor = true;
    }

    void Update()
    {
        if (m_UpdateAnchor)
        {
            m_UpdateAnchor = false;
            if (m_NameRenderer)
            {
                var bounds = m_NameRenderer.bounds;
                Vector3 pos = new Vector3(bounds.min.x, bounds.center.y, bounds.center.z);
                pos = m_NameLabel.transform.InverseTransformPoint(pos);
                // Centers the circle on the left edge of the name by moving it left by half its
                // width.
                pos.x -= 0.5f * m_Circle.width;
                m_Circle.transform.localPosition = pos;
            }
            // GVE camp banners are lowered 80 units; the applied offset is tracked so it is
            // applied only once relative to the unshifted position.
            float offset = (m_TileData != null && m_TileData.TileType == TileType.GveCamp) ? 80f : 0f;
            if (offset != m_GveOffset)
            {
                var oldlocal = transform.localPosition;
                // Moving into a GVE camp gives offset 80 with an old offset of 0, so y changes by
                // 0 − 80 = −80; leaving the camp gives +80 back.
                oldlocal.y += m_GveOffset - offset;
                transform.localPosition = oldlocal;
                m_GveOffset = offset;
            }
        }
    }
}
