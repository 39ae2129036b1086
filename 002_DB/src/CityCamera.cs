using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The city's orthographic camera. It glides to a target position and zoom (the orthographic size),
/// each smoothed over about zoomSmoothFactor and dragSmoothEaseFactor seconds, keeps inside the
/// city's boundary while UseBoundary is on, and follows the player's drags unless input is locked.
/// Input counts as locked while LockInput is set or the camera is still gliding. PushArg and PopArg
/// swap the smoothing for a while, as a focus on a building does.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CityCamera : MonoBehaviour
{
	public enum FocusMode
	{
		Center,
	}

	public class CameraArgs
	{
		public float zoomFactor;
		public float dragFactor;
	}

	private const float SettledDistance = 0.5f;

	public float zoomMinDis = 300f;
	public float zoomMaxDis = 900f;
	public float zoomStartDis = 600f;
	public float zoomSmoothFactor = 0.2f;
	public float zoomSpeed = 1f;
	public float dragSmoothEaseFactor = 0.2f;

	[Tooltip("The part of the city the camera's centre keeps inside while UseBoundary is on")]
	public Rect boundary = new Rect(-2000f, -1500f, 4000f, 3000f);

	public event Action onDragStart;

	public bool LockInput { get; set; }

	public bool UseBoundary { get; set; }

	private Camera _camera;
	private Vector3 _targetPosition;
	private float _targetZoom;
	private float _velocityX;
	private float _velocityY;
	private float _velocityZoom;
	private Stack<CameraArgs> _args = new Stack<CameraArgs>();

	void Awake()
	{
		_camera = GetComponent<Camera>();
		UseBoundary = true;
		_targetPosition = transform.position;
		_targetZoom = zoomStartDis;
		_camera.orthographicSize = zoomStartDis;
	}

	/// <summary>
	/// The zoom is kept between zoomMinDis and zoomMaxDis.
	/// </summary>
	public float TargetZoom
	{
		get
		{
			return _targetZoom;
		}
		set
		{
			_targetZoom = Mathf.Clamp(value, zoomMinDis, zoomMaxDis);
		}
	}

	/// <summary>
	/// The camera keeps its depth; only x and y are taken.
	/// </summary>
	public void SetTargetPosition(Vector3 position)
	{
		_targetPosition = new Vector3(position.x, position.y, transform.position.z);
	}

	public void FocusTarget(Transform target, FocusMode mode)
	{
		SetTargetPosition(target.position);
	}

	public bool IsInputLocked()
	{
		return LockInput || IsGliding();
	}

	private bool IsGliding()
	{
		Vector3 target = Bounded(_targetPosition);
		return Mathf.Abs(transform.position.x - target.x) > SettledDistance
			|| Mathf.Abs(transform.position.y - target.y) > SettledDistance
			|| Mathf.Abs(_camera.orthographicSize - _targetZoom) > SettledDistance;
	}

	public void PushArg(CameraArgs args)
	{
		CameraArgs saved = new CameraArgs();
		saved.zoomFactor = zoomSmoothFactor;
		saved.dragFactor = dragSmoothEaseFactor;
		_args.Push(saved);
		zoomSmoothFactor = args.zoomFactor;
		dragSmoothEaseFactor = args.dragFactor;
	}

	/// <summary>
	/// Gives back the smoothing of the last PushArg; without one it does nothing.
	/// </summary>
	public void PopArg()
	{
		if (_args.Count == 0)
		{
			return;
		}
		CameraArgs saved = _args.Pop();
		zoomSmoothFactor = saved.zoomFactor;
		dragSmoothEaseFactor = saved.dragFactor;
	}

	/// <summary>
	/// From the DragRecognizer on the camera: a drag moves the target the other way, as far in the
	/// city as the finger moved on screen.
	/// </summary>
	void OnDrag(DragGesture gesture)
	{
		if (gesture.Phase == ContinuousGesturePhase.Started && onDragStart != null)
		{
			onDragStart();
		}
		if (LockInput || gesture.Phase == ContinuousGesturePhase.Ended)
		{
			return;
		}
		float unitsPerPixel = Screen.height == 0 ? 0f : _camera.orthographicSize * 2f / Screen.height;
		_targetPosition -= new Vector3(gesture.DeltaMove.x, gesture.DeltaMove.y, 0f) * unitsPerPixel;
	}

	void Update()
	{
		if (UseBoundary)
		{
			_targetPosition = Bounded(_targetPosition);
		}
		Vector3 position = transform.position;
		position.x = Mathf.SmoothDamp(position.x, _targetPosition.x, ref _velocityX, dragSmoothEaseFactor);
		position.y = Mathf.SmoothDamp(position.y, _targetPosition.y, ref _velocityY, dragSmoothEaseFactor);
		transform.position = position;
		_camera.orthographicSize = Mathf.SmoothDamp(_camera.orthographicSize, _targetZoom, ref _velocityZoom, zoomSmoothFactor);
	}

	private Vector3 Bounded(Vector3 position)
	{
		if (!UseBoundary)
		{
			return position;
		}
		return new Vector3(Mathf.Clamp(position.x, boundary.xMin, boundary.xMax), Mathf.Clamp(position.y, boundary.yMin, boundary.yMax), position.z);
	}
}
