/*
 * Builds a flat outline mesh for one ZoneBorderData, treating its tile list as a closed loop. For
 * each tile, BuildMesh looks at the previous and next tiles and checks whether the steps to them
 * are axis-aligned, zero or turning. It appends quads through the Generate* helpers into three
 * shared lists, then copies the lists into a single Mesh owned by this component. An attached
 * Animation replays each time the object is re-enabled after Start.
 */
using System.Collections.Generic;

using DB;

using UnityEngine;


public class ZoneBorderMesh : MonoBehaviour {
    public float BORDER_WIDTH = 40;
    public float CORNER_WIDTH = 40;

    public MeshFilter m_MeshFilter;
    public MeshRenderer m_MeshRenderer;
    public Animation m_Animation;
    ZoneBorderData m_ZoneBorderData;

    BetterList<Vector3> m_BorderVertices = new BetterList<Vector3>();
    BetterList<Vector2> m_BorderUVs = new BetterList<Vector2>();
    BetterList<int> m_BorderTriangles = new BetterList<int>();
    Mesh m_Mesh;

    bool m_Start = false;

    /// <summary>
    /// Four offsets, one per diagonal quadrant chosen by GetOffset: (0.5, 0.25), (0.5, -0.25),
    /// (-0.5, -0.25) and (-0.5, 0.25).
    /// </summary>
    static readonly Vector3[] BORDER_OFFSET = new Vector3[]{ (0.5f * Vector3.up + Vector3.right) * 0.5f,
                                                                    (0.5f * Vector3.down + Vector3.right) * 0.5f,
                                                                    (0.5f * Vector3.down + Vector3.left) * 0.5f,
                                                                    (0.5f * Vector3.up + Vector3.left) * 0.5f };

    void Start() {
        // Unity calls OnEnable before Start on first activation, so the flag keeps that first
        // enable from playing the animation; Start plays it instead.
        m_Start = true;
        if(m_Animation)
        {
            m_Animation.Play();
        }
    }

    void OnEnable()
    {
        if(m_Start && m_Animation)
        {
            m_Animation.Play();
        } 
    }

    public void BuildMesh(ZoneBorderData borderData) {
        InitOnce();

        // Cleared so repeated builds replace the geometry instead of appending to it.
        m_BorderVertices.Clear();
        m_BorderUVs.Clear();
        m_BorderTriangles.Clear();

        m_ZoneBorderData = borderData;
        transform.localPosition = m_ZoneBorderData.Position;

        
        List<ZoneBorderTileData> tiles = borderData.Borders;

        int count = tiles.Count;
        int max = count - 1;

        // prev starts at the last tile so the loop closes. With 4 tiles the triples are (3,0,1),
        // (0,1,2), (1,2,3) and (2,3,0). An empty list skips the loop and leaves an empty mesh.
        int prev = max;
        int curr = 0;
        int next = 1;

        for (int i = 0; i < count; ++i) {
            ZoneBorderTileData prevTile = tiles[prev];
            ZoneBorderTileData currTile = tiles[curr];
            ZoneBorderTileData nextTile = tiles[next];

            Vector3 prevVec = prevTile.localPosition;
            Vector3 currVec = currTile.localPosition;
            Vector3 nextVec = nextTile.localPosition;

            // Half the step from the previous tile and half the step to the next; a zero vector
            // means two consecutive tiles share a position.
            Vector3 prevHalf = 0.5f * (currVec - prevVec);
            Vector3 nextHalf = 0.5f * (nextVec - currVec);

            // A step with a zero x or y component gets a quad along the combined halves, plus one
            // back along the previous half.
            if (Mathf.Abs(nextHalf.x) <= Mathf.Epsilon || Mathf.Abs(nextHalf.y) <= Mathf.Epsilon) {
                Vector3 nextCenter = nextHalf + prevHalf;

                GenerateMesh(currVec, nextCenter, BORDER_WIDTH, m_BorderVertices, m_BorderUVs, m_BorderTriangles);
                GenerateMesh(currVec, -prevHalf, BORDER_WIDTH, m_BorderVertices, m_BorderUVs, m_BorderTriangles);
            }

            if (Mathf.Abs(prevHalf.x) <= Mathf.Epsilon || Mathf.Abs(prevHalf.y) <= Mathf.Epsilon) {
                Vector3 prevCenter = prevHalf - nextHalf;
                GenerateMesh(currVec, prevCenter, BORDER_WIDTH, m_BorderVertices, m_BorderUVs, m_BorderTriangles);
            }

            // A repeated tile gives a zero prevHalf, so an end piece is built from the next
            // direction instead.
            if (prevHalf.magnitude <= Mathf.Epsilon) {
                GenerateApexMesh(currVec, nextHalf, BORDER_WIDTH, m_BorderVertices, m_BorderUVs, m_BorderTriangles);
            }

            // The sign of the cross product's z tells which way the outline turns here. Below
            // -epsilon it adds a quad on each side; above epsilon it adds a short corner strip;
            // near zero (a straight run) it adds one quad toward the next tile.
            float crossZ = Vector3.Cross(prevHalf, nextHalf).z;
            if (crossZ < -Mathf.Epsilon) {
                GenerateMesh(currVec, prevHalf, BORDER_WIDTH, m_BorderVertices, m_BorderUVs, m_BorderTriangles);
                GenerateMesh(currVec, nextHalf, BORDER_WIDTH, m_BorderVertices, m_BorderUVs, m_BorderTriangles);
            } else if (crossZ > Mathf.Epsilon) {
                GenerateHalfMesh(currVec, prevHalf, BORDER_WIDTH, CORNER_WIDTH, m_BorderVertices, m_BorderUVs, m_BorderTriangles);
            } else {
                GenerateMesh(currVec, nextHalf, BORDER_WIDTH, m_BorderVertices, m_BorderUVs, m_BorderTriangles);
            }

            prev = curr;
            curr = next;
            next = (next != max) ? (next + 1) : 0;
        }

        // Clear runs before the vertices are assigned, so old triangle indices cannot point past a
        // shorter new vertex array; triangles are set last for the same reason.
        m_Mesh.Clear();
        m_Mesh.vertices = m_BorderVertices.ToArray();
        m_Mesh.uv = m_BorderUVs.ToArray();
        m_Mesh.triangles = m_BorderTriangles.ToArray();

        m_MeshFilter.mesh = m_Mesh;
    }

    void InitOnce() {
        if (!m_Mesh) {
            m_Mesh = new Mesh();
        }
    }

    /// <summary>
    /// Swaps half for a fixed vector from the offset table. For example, half tile 50 and quadrant
    /// (-0.5, 0.25) give (-25, 12.5), so the piece's length does not depend on the distance to the
    /// neighbour.
    /// </summary>
    static void GenerateApexMesh(Vector3 center, Vector3 half, float width, BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<int> triangles) {
        float halfTile = 0.5f * PVPMapData.PixelsPerTile.x;
        half = halfTile * GetOffset(half);

        GenerateMesh(center, half, width, verts, uvs, triangles);
    }

    static void GenerateMesh(Vector3 center, Vector3 half, float width, BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<int> triangles) {
        float halfTile = 0.5f * PVPMapData.PixelsPerTile.x;
        // Worked case: with PixelsPerTile.x at 100, halfTile is 50. A half of (30, -15) picks
        // (0.5, 0.25), so offsetHalf is (25, 12.5), and outerNorm with width 40 is about (-35.8,
        // -17.9).
        Vector3 offsetHalf = halfTile * GetOffset(half);
        Vector3 outerNorm = -offsetHalf.normalized * width;

        Vector3 leftMin = center - half + offsetHalf;
        Vector3 rightMax = center + half + offsetHalf;

        Vector3 rightMin = rightMax + outerNorm;
        Vector3 leftMax = leftMin + outerNorm;

        // Indices come from the vertex count before these four are added, so the triangles (a,b,c)
        // and (a,c,d) point at the vertices appended below.
        int currCount = verts.size;
        int a = currCount;
        int b = currCount + 1;
        int c = currCount + 2;
        int d = currCount + 3;

        triangles.Add(a);
        triangles.Add(b);
        triangles.Add(c);

        triangles.Add(a);
        triangles.Add(c);
        triangles.Add(d);

        verts.Add(leftMin);
        verts.Add(rightMax);
        verts.Add(rightMin);
        verts.Add(leftMax);

        // U runs from 1 at the segment's start to 0 at its end. V is 0 on the offset edge and 1 on
        // the edge moved width units along outerNorm.
        uvs.Add(new Vector2(1, 0));
        uvs.Add(new Vector2(0, 0));
        uvs.Add(new Vector2(0, 1));
        uvs.Add(new Vector2(1, 1));
    }

    static void GenerateHalfMesh(Vector3 center, Vector3 half, float width, float height, BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<int> triangles) {
        float halfTile = 0.5f * PVPMapData.PixelsPerTile.x;
        Vector3 offsetHalf = halfTile * GetOffset(half);
        Vector3 outerNorm = -offsetHalf.normalized * width;
        // The strip runs height units along half from its start, not the full segment; BuildMesh
        // passes CORNER_WIDTH here.
        Vector3 upOffset = half.normalized * height;

        Vector3 centerMin = center - half + offsetHalf;
        Vector3 outerMin = centerMin + outerNorm;

        Vector3 centerMax = centerMin + upOffset;
        Vector3 outerMax = outerMin + upOffset;

        int currCount = verts.size;
        int a = currCount;
        int b = currCount + 1;
        int c = currCount + 2;
        int d = currCount + 3;

        triangles.Add(a);
        triangles.Add(b);
        triangles.Add(c);

        triangles.Add(a);
        triangles.Add(c);
        triangles.Add(d);

        verts.Add(centerMin);
        verts.Add(centerMax);
        verts.Add(outerMax);
        verts.Add(outerMin);

        // U spans only 0.3 to 0, so the corner uses the first 30 percent of the texture's width.
        uvs.Add(new Vector2(0.3f, 0));
        uvs.Add(new Vector2(0.0f, 0));
        uvs.Add(new Vector2(0, 1));
        uvs.Add(new Vector2(0.3f, 1));
    }
    #region Utility
    static Vector3 GetOffset(Vector3 half) {
        if (half.x > 0 && half.y < 0) {
            return BORDER_OFFSET[0];
        }

        if (half.x < 0 && half.y < 0) {
            return BORDER_OFFSET[1];
        }

        if (half.x < 0 && half.y > 0) {
            return BORDER_OFFSET[2];
        }

        if (half.x > 0 && half.y > 0) {
            return BORDER_OFFSET[3];
        }

        // Any zero component returns zero, so the quad gets no offset; a zero vector normalises to
        // zero in Unity, so it also gets no width.
        return Vector3.zero;
    }

    public void SetColor(Color color) {
        // Unity's material property gives this renderer its own material copy, so the colour
        // change does not reach other borders.
        m_MeshRenderer.material.color = color;
    }
    #endregion
}
