/*
 * UI marker component that stores a target tile location and ID, updates its arrow in a position
 * step followed by a direction step, and forwards button presses to the onHUDMarkerPressed
 * callback.
 */
using System;
using UnityEngine;

public class HUDMarker : MonoBehaviour
{
    public UISprite arrow;
    public Action onHUDMarkerPressed;

    private Vector3 _position;
    private Coordinate _targetLocation;
    private long _targetID;

    public Coordinate TargetLocation
    {
        get { return _targetLocation; }
        set { _targetLocation = value; }
    }

    public long TargetID
    {
        get { return _targetID; }
        set { _targetID = value; }
    }

    public void UpdateArrow()
    {
        UpdatePosition();
        UpdateDirection();
    }

    private void UpdatePosition()
    {

    }

    private void UpdateDirection()
    {

    }

    /// <summary>
    /// Does nothing when no callback is assigned.
    /// </summary>
    public void OnButtonPressed()
    {
        if (onHUDMarkerPressed != null)
            onHUDMarkerPressed();
    }
}
