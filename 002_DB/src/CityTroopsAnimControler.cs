/*
 * Walk puts the object on the first point and arms Update, which spends speed times frame time
 * along the remaining points and carries leftover distance past each one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One group of troops walking along its points at a fixed speed; it reports once it reaches the
/// last point.
/// </summary>
public class CityTroopsAnimControler : MonoBehaviour
{
	public class Parameter
	{
		public TroopType troopType;
		public int troopsCount;
	}

	[Tooltip("Walking speed in world units a second")]
	public float speed = 100f;

	public Parameter param;

	private List<Vector3> _points;
	private int _next;
	private Action<CityTroopsAnimControler> _onArrived;

	public void Walk(List<Vector3> points, Parameter param, Action<CityTroopsAnimControler> onArrived)
	{
		this.param = param;
		_points = points;
		_onArrived = onArrived;
		transform.position = points[0];
		_next = 1;
	}

	void Update()
	{
		if (_points == null)
		{
			return;
		}
		float step = speed * Time.deltaTime;
		// Example: a speed of 100 and a 0.1 s frame give a step of 10; a point 4 away is reached,
		// and the remaining 6 go into the next leg.
		while (_next < _points.Count && step > 0f)
		{
			Vector3 target = _points[_next];
			float distance = Vector3.Distance(transform.position, target);
			if (distance > step)
			{
				transform.position = Vector3.MoveTowards(transform.position, target, step);
				return;
			}
			transform.position = target;
			step -= distance;
			_next++;
		}
		if (_next >= _points.Count)
		{
			// Clearing _points before the callback stops repeat reports, and lets the callback
			// call Walk again without its new route being wiped.
			_points = null;
			_onArrived(this);
		}
	}
}
