/*
 * In each LateUpdate, after any rotation set during Update, overwrites the chosen Euler angles
 * with fixed values and keeps the others.
 */
using UnityEngine;

public class SetRotation : MonoBehaviour 
{
    public bool SetX = false;
    public float X = 0;
	public bool SetY = false;
	public float Y = 0;
	public bool SetZ = false;
	public float Z = 0;

	void LateUpdate () 
	{
        Vector3 euler = transform.eulerAngles;
		if(SetX)
            euler.x = X;
		if( SetY )
			euler.y = Y;
		if( SetZ )
			euler.z = Z;
		transform.eulerAngles = euler;
	}
}
