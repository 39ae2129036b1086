/*
 * Each frame, while both references are assigned, sets the target's shared material render queue
 * to the source's queue plus m_Offset.
 */
using UnityEngine;

public class U2DSpriteMeshRenderQueueOffset : MonoBehaviour
{
    public U2DSpriteMesh m_Source;
    public Renderer m_Target;
    public int m_Offset;

    void Update()
    {
        if (m_Target != null && m_Source != null)
        {
            m_Target.sharedMaterial.renderQueue = m_Source.material.renderQueue + m_Offset;
        }
    }
}
