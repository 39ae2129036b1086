// 路径流动控制

using UnityEngine;

public class MarchPathScroll : MonoBehaviour {

    [SerializeField]
    public float m_Speed = 0.223091f;

    [SerializeField]
    private MeshRenderer m_Renderer;
    private Vector2 m_UVCache = new Vector2();
    private float m_CurrentOffset;
    private float m_UVScale;
    private float m_CurrentRealTime;
    
    /// <summary>
    /// Centres the strip between the two points and turns it about z so its local up axis points
    /// from start to end. The length is divided by the parent's x scale to offset the parent's
    /// scaling. The texture is tiled scale.y/scale.x times along the path so it is not stretched.
    /// For example, length 10 under scale 1 with width 2 gives 5 repeats.
    /// </summary>
    public void SetPath(Vector3 startPosition, Vector3 endPosition, Transform parent) {
        transform.parent = parent;
        transform.localScale = Vector3.one;
        transform.position = (startPosition + endPosition) * 0.5f;
        float angle = -Mathf.Atan2(endPosition.x - startPosition.x, endPosition.y - startPosition.y) * Mathf.Rad2Deg;
        transform.localRotation = Quaternion.Euler(0, 0, angle);
        Vector3 winDistance = endPosition - startPosition;
        Vector3 scale = m_Renderer.transform.localScale;
        scale.Set(scale.x, winDistance.magnitude / parent.lossyScale.x, 1);
        m_Renderer.transform.localScale = scale;
        m_UVScale = scale.y / scale.x;
        m_UVCache.Set(1, m_UVScale);
        m_Renderer.material.SetTextureScale("_MainTex", m_UVCache);
        this.m_CurrentRealTime = Time.realtimeSinceStartup;
    }
 
    void Update() {
        // Uses real time, so the scroll keeps moving when Time.timeScale is zero.
        float v = Time.realtimeSinceStartup - this.m_CurrentRealTime;
        this.m_CurrentRealTime = Time.realtimeSinceStartup;
        this.m_CurrentOffset -= (m_Speed * v);
        // The offset only decreases, and C# % keeps its sign, so it stays within (-m_UVScale, 0]
        // and the texture keeps scrolling toward the path's start.
        this.m_CurrentOffset %= m_UVScale;
        if (m_Renderer != null) {
            m_UVCache.Set(0, m_CurrentOffset);
            m_Renderer.material.SetTextureOffset("_MainTex", m_UVCache);
        }
    }
}
