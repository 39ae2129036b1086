using System;
using UnityEngine;

/// <summary>
/// The kingdom map's camera, looking down at the map's plane. It glides so that the centre of the
/// screen looks at a target point of the plane (kept inside Boundary), zooms (its orthographic
/// size) to ZoomTarget over m_ZoomDuration seconds, pans with the player's drags while
/// EnableDragging is on, and hands taps and drags on to the map.
/// </summary>
[RequireComponent(typeof(Camera))]
public class TileCamera : MonoBehaviour
{
	[Tooltip("Orthographic size at the map's usual zoom")]
	public float NormalSize = 6f;

	[Tooltip("Largest orthographic size a zoom may reach")]
	public float m_MaxSize = 12f;

	[Tooltip("Seconds a zoom takes; 0 zooms at once")]
	public float m_ZoomDuration = 0.3f;

	[Tooltip("Seconds a smooth move takes, about")]
	public float m_MoveDuration = 0.3f;

	public Rect Boundary;

	public bool EnableDragging = true;

	public event Action OnZoomCallback;
	public event Action<TapGesture> OnTapCallback;
	public event Action<DragGesture> OnDragCallback;

	private Camera _camera;
	private Plane _plane = new Plane(Vector3.back, Vector3.zero);
	private Vector3 _targetPosition;
	private float _velocityX;
	private float _velocityY;
	private float _zoomFrom;
	private float _zoomTo;
	private float _zoomTime = -1f;

	void Awake()
	{
		_camera = GetComponent<Camera>();
		_targetPosition = transform.position;
	}

	public void SetXYPlane(Plane plane)
	{
		_plane = plane;
	}

	/// <summary>
	/// Setting the size zooms at once.
	/// </summary>
	public float Size
	{
		get
		{
			return _camera.orthographicSize;
		}
		set
		{
			_zoomTime = -1f;
			SetSize(value);
		}
	}

	/// <summary>
	/// Zooms to the size over m_ZoomDuration; sizes above m_MaxSize stop at it.
	/// </summary>
	public float ZoomTarget
	{
		get
		{
			return _zoomTime < 0f ? Size : _zoomTo;
		}
		set
		{
			_zoomFrom = Size;
			_zoomTo = Mathf.Min(value, m_MaxSize);
			_zoomTime = 0f;
			if (m_ZoomDuration <= 0f)
			{
				Size = _zoomTo;
			}
		}
	}

	private void SetSize(float size)
	{
		_camera.orthographicSize = size;
		if (OnZoomCallback != null)
		{
			OnZoomCallback();
		}
	}

	/// <summary>
	/// Where a screen point meets the map's plane; the ray's origin when it misses.
	/// </summary>
	public Vector3 GetWorldHitPoint(Vector2 screenPosition)
	{
		Ray ray = _camera.ScreenPointToRay(new Vector3(screenPosition.x, screenPosition.y, 0f));
		float enter;
		if (_plane.Raycast(ray, out enter))
		{
			return ray.GetPoint(enter);
		}
		return ray.origin;
	}

	public Vector3 GetLookPosition()
	{
		return GetWorldHitPoint(new Vector2(Screen.width / 2f, Screen.height / 2f));
	}

	/// <summary>
	/// The part of the map's plane on screen.
	/// </summary>
	public Rect GetViewport()
	{
		Vector3 a = GetWorldHitPoint(Vector2.zero);
		Vector3 b = GetWorldHitPoint(new Vector2(Screen.width, Screen.height));
		return Rect.MinMaxRect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
	}

	public void SetTargetLookPosition(Vector3 position, bool smooth = true)
	{
		Vector3 look = Bounded(position);
		Vector3 shift = look - GetLookPosition();
		_targetPosition = transform.position + new Vector3(shift.x, shift.y, 0f);
		if (!smooth)
		{
			transform.position = _targetPosition;
			_velocityX = 0f;
			_velocityY = 0f;
		}
	}

	public void SetTargetLookLocation(Coordinate location, bool smooth)
	{
		SetTargetLookPosition(PVPMapData.ConvertWorldCoordinateToWorldPosition(PVPMapData.ConvertTileKXYToWorldCoordinate(location)), smooth);
	}

	/// <summary>
	/// Moves the camera, and where it is heading, at once.
	/// </summary>
	public void Translate(Vector3 shift)
	{
		shift.z = 0f;
		transform.position += shift;
		_targetPosition += shift;
	}

	void OnTap(TapGesture gesture)
	{
		if (OnTapCallback != null)
		{
			OnTapCallback(gesture);
		}
	}

	/// <summary>
	/// A drag pans so that the point under the finger stays under it.
	/// </summary>
	void OnDrag(DragGesture gesture)
	{
		if (EnableDragging && gesture.Phase != ContinuousGesturePhase.Ended)
		{
			Vector3 from = GetWorldHitPoint(gesture.Position - gesture.DeltaMove);
			Vector3 to = GetWorldHitPoint(gesture.Position);
			SetTargetLookPosition(GetLookPosition() + from - to, false);
		}
		if (OnDragCallback != null)
		{
			OnDragCallback(gesture);
		}
	}

	void Update()
	{
		Vector3 position = transform.position;
		position.x = Mathf.SmoothDamp(position.x, _targetPosition.x, ref _velocityX, m_MoveDuration);
		position.y = Mathf.SmoothDamp(position.y, _targetPosition.y, ref _velocityY, m_MoveDuration);
		transform.position = position;

		if (_zoomTime >= 0f)
		{
			_zoomTime += Time.deltaTime;
			float t = m_ZoomDuration <= 0f ? 1f : _zoomTime / m_ZoomDuration;
			SetSize(Mathf.Lerp(_zoomFrom, _zoomTo, t));
			if (t >= 1f)
			{
				_zoomTime = -1f;
			}
		}
	}

	private Vector3 Bounded(Vector3 position)
	{
		if (Boundary.width <= 0f || Boundary.height <= 0f)
		{
			return position;
		}
		return new Vector3(Mathf.Clamp(position.x, Boundary.xMin, Boundary.xMax), Mathf.Clamp(position.y, Boundary.yMin, Boundary.yMax), position.z);
	}
}
