/*
 * Manages a fortress zone border drawn as up to two meshes under the PVP map's Fortress node.
 * BuildZoneBorderMesh stores the border data, creates the static mesh on first use and rebuilds
 * it. It then calls UpdateZoneBorderColor, which compares the player's alliance with the zone's. A
 * matching alliance adds a dynamic mesh and turns both green. No alliance or another alliance
 * removes the dynamic mesh and shows red. Dispose drops the data and destroys both meshes.
 */
using DB;
using UnityEngine;

public class PVPFortressBorder
{
    private ZoneBorderMesh m_StaticBorderMesh;
    private ZoneBorderMesh m_DynamicBorderMesh;
    private ZoneBorderData m_ZoneBorderData;

	public PVPFortressBorder()
	{
        
    }

    public ZoneBorderData ZoneBorderData
    {
        get { return m_ZoneBorderData; }
    }

    public void Dispose()
    {
        m_ZoneBorderData = null;
        DestroyStaticZoneBorderMesh();
        DestroyDynamicZoneBorderMesh();
    }

    private void DestroyStaticZoneBorderMesh()
    {
        // Unity's boolean test is false for a destroyed object as well as for null.
        if(m_StaticBorderMesh)
        {
            GameObject.Destroy(m_StaticBorderMesh.gameObject);
            m_StaticBorderMesh = null;
        }
    }

    private void DestroyDynamicZoneBorderMesh()
    {
        if(m_DynamicBorderMesh)
        {
            GameObject.Destroy(m_DynamicBorderMesh.gameObject);
            m_DynamicBorderMesh = null;
        }
    }

    /// <summary>
    /// Rebuilding replaces the static mesh's geometry but reuses its GameObject.
    /// </summary>
    public void BuildZoneBorderMesh( DB.ZoneBorderData borderData )
    {
        m_ZoneBorderData = borderData;

        // static mesh always there
        InitStaticMeshOnce();
        m_StaticBorderMesh.BuildMesh( m_ZoneBorderData );

        UpdateZoneBorderColor();
    }

    private void InitStaticMeshOnce()
    {
        if(!m_StaticBorderMesh)
        {
            GameObject prefb = AssetManager.Instance.HandyLoad( "Prefab/Kingdom/FORTRESS_BORDER", null ) as GameObject;
            GameObject gob = Utils.DuplicateGOB( prefb, PVPSystem.inst.Map.Fortress );
            gob.transform.localPosition = Vector3.zero;
            gob.transform.localScale = Vector3.one;

            m_StaticBorderMesh = gob.GetComponent<ZoneBorderMesh>();
        }
    }

    /// <summary>
    /// Reads m_ZoneBorderData when the player has an alliance, so BuildZoneBorderMesh must run
    /// first.
    /// </summary>
    public void UpdateZoneBorderColor()
    {
        Color color = Color.white;

        long allianceId = PlayerData.inst.allianceId;
        // An allianceId of 0 is treated as having no alliance.
        if(0 == allianceId)
        {
            DestroyDynamicZoneBorderMesh();
            color = Color.red;
        }
        else if( allianceId == m_ZoneBorderData.AllianceID )
        {
            BuildDynamicMesh( m_ZoneBorderData );
            color = Color.green;
        }
        else
        {
            DestroyDynamicZoneBorderMesh();
            color = Color.red;
        }

        if(m_StaticBorderMesh)
        {
            m_StaticBorderMesh.SetColor( color );
        }

        if(m_DynamicBorderMesh)
        {
            m_DynamicBorderMesh.SetColor( color );
        }
    }

    /// <summary>
    /// Creates the dynamic mesh only once, then rebuilds it from the stored border data on every
    /// call.
    /// </summary>
    private void BuildDynamicMesh( DB.ZoneBorderData zoneBorderData )
    {
        if(!m_DynamicBorderMesh)
        {
            GameObject prefb = AssetManager.Instance.HandyLoad( "Prefab/Kingdom/FORTRESS_BORDER_DYNAMIC", null ) as GameObject;
            GameObject gob = Utils.DuplicateGOB( prefb, PVPSystem.inst.Map.Fortress );
            gob.transform.localPosition = Vector3.zero;
            gob.transform.localScale = Vector3.one;

            m_DynamicBorderMesh = gob.GetComponent<ZoneBorderMesh>();
        }

        m_DynamicBorderMesh.BuildMesh( m_ZoneBorderData );
    }
}
