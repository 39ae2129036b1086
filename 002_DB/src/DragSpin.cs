/*
 * Turns an object about the vertical axis while the user drags across it, by half a degree per
 * unit of horizontal drag times speed.
 */
using UnityEngine;

public class DragSpin : MonoBehaviour
{

    // Rotation speed
    public float speed = 1f;
    public Transform target;//spin target

    Transform _trans;
    public bool selfUpRotation = true;

    void Start()
    {
        _trans = transform;
    }

    void OnDrag(Vector2 delta)
    {
        // Clears the touch's click notification so the drag does not also count as a click.
        UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;
        if (selfUpRotation)
        {
            _trans.Rotate(Vector3.up, -0.5f * delta.x * speed);
            return;
        }
        // With selfUpRotation off, the yaw is applied in local space to target, or to this object
        // when no target is set. For example, delta.x 10 at speed 1 turns by -5 degrees.
        if (target != null)
            target.localRotation = Quaternion.Euler(0, -0.5f * delta.x * speed, 0) * target.localRotation;
        else
            _trans.localRotation = Quaternion.Euler(0, -0.5f * delta.x * speed, 0) * _trans.localRotation;
    }

}
