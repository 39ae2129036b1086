/*
 * Decodes one fortress's border from a Hashtable: alliance and fortress ids, a K/X/Y location, and
 * a list of border tiles. Each tile's pixel position is stored both absolute and relative to the
 * border's own position. ZoneBorderMesh places itself at Position and builds its geometry from
 * each tile's localPosition.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;


namespace DB {
    public class ZoneBorderData {
        Coordinate m_Location;
        Vector3 m_Position;


        long m_AllianceID;
        long m_FortressID;
        List<ZoneBorderTileData> m_BorderList = new List<ZoneBorderTileData>();

        public ZoneBorderData() {

        }

        public List<ZoneBorderTileData> Borders {
            get { return m_BorderList; }
        }

        public Coordinate Location {
            get { return m_Location; }
        }

        public Vector3 Position {
            get { return m_Position; }
        }

        public long AllianceID {
            get { return m_AllianceID; }
        }

        public long FortressID {
            get { return m_FortressID; }
        }

        public void Decode(object orgData) {
            Hashtable data = orgData as Hashtable;
            if (data == null) {
                return;
            }

            // Cleared first, so each Decode replaces the tiles; when "borders" is absent the list
            // stays empty.
            m_BorderList.Clear();

            DatabaseTools.UpdateData(data, "alliance_id", ref m_AllianceID);
            DatabaseTools.UpdateData(data, "fortress_id", ref m_FortressID);

            DatabaseTools.UpdateData(data, "world_id", ref m_Location.K);
            DatabaseTools.UpdateData(data, "x", ref m_Location.X);
            DatabaseTools.UpdateData(data, "y", ref m_Location.Y);


            // Position is the pixel position of the tile one step further in Y than the stored
            // location.
            Coordinate center = new Coordinate(m_Location.K, m_Location.X, m_Location.Y + 1);
            m_Position = PVPMapData.ConvertTileKXYToPixelPosition(center);

            ArrayList bordersArray = data["borders"] as ArrayList;
            if (bordersArray == null) {
                return;
            }

            int borderCount = bordersArray.Count;
            for (int i = 0; i < borderCount; ++i) {
                Hashtable bordersData = bordersArray[i] as Hashtable;

                int tileX = 0;
                DatabaseTools.UpdateData(bordersData, "x", ref tileX);
                int tileY = 0;
                DatabaseTools.UpdateData(bordersData, "y", ref tileY);

                ZoneBorderTileData tile = new ZoneBorderTileData();
                // Tiles carry only x and y; they take K from the border's location.
                tile.location = new Coordinate(m_Location.K, tileX, tileY);

                tile.position = PVPMapData.ConvertTileKXYToPixelPosition(tile.location);
                // Relative to m_Position, which ZoneBorderMesh uses as its local position, so mesh
                // vertices built from this value land on the tile's absolute pixel position.
                tile.localPosition = tile.position - m_Position;

                m_BorderList.Add(tile);
            }
        }
    }
}
