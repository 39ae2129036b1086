/*
 * Plain holder for one border tile's map coordinate and its absolute and border-relative pixel
 * positions.
 */
using UnityEngine;

namespace DB {
    public class ZoneBorderTileData {
        public Coordinate location;
        public Vector3 position;
        public Vector3 localPosition;
    }
}
