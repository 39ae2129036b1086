/*
 * Holds one effect request: an effect id plus source and target positions. The matching effect
 * config is looked up at construction and supplies the resource name, the placement and the
 * duration.
 */
using UnityEngine;
using System;

public class EffectData
{

    public int internalID;
    public Vector3 marchPosition;
    public Vector3 targetPosition;

    private EffectInfo info;

    public EffectData(int internalID, Vector3 sourcePosition, Vector3 targetPosition)
    {
        this.internalID = internalID;
        marchPosition = sourcePosition;
        this.targetPosition = targetPosition;
        info = ConfigManager.inst.DB_Effect.GetEffectInfoByInternalID(internalID);
    }

    public string GetEffectResourceName()
    {
        if(info != null)
        {
            return info.fxName;
        }

        // An empty name tells callers there is nothing to play.
        return string.Empty;
    }

    public Vector3 GetPosition()
    {
        // Anchors at the source when effectTarget equals the lowercased SOURCE enum name, and at
        // the target otherwise, adding the configured offset in both cases.
        if(info.effectTarget == EffectInfo.EffectTarget.SOURCE.ToString().ToLower())
        {
            return marchPosition + info.GetOffSet();
        }
        else
        {
            return targetPosition + info.GetOffSet();
        }
    }

    public float GetDuration()
    {
        return info.duration;
    }
}
