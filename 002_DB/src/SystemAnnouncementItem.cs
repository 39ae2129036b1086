/*
 * Moves one announcement leftwards each frame by speed times deltaTime, starting from x 300. It
 * fires onMoveIn once x drops below minus the text width, and onMoveOut once x drops below that
 * minus the background width, each only once. Display must set the text, speed and thresholds
 * first.
 */
using System;
using UnityEngine;

public class SystemAnnouncementItem : MonoBehaviour
{
	public const float DEFAULT_SPEED = 300f;

	private long id;

	public UILabel LB_text;

	public Action<long> onMoveOut;

	public Action<long> onMoveIn;

	private int textLength;

	private bool isAllMoveIn;

	private bool isAllMoveOut;

	private int displayAllPos;

	private int moveOutPos;

	[HideInInspector]
	private float speed = 300f;

	private Vector3 locPos = Vector3.zero;

	public string text
	{
		set
		{
			LB_text.text = value;
		}
	}

	public void AllMoveOut()
	{
		isAllMoveOut = true;
		if (onMoveOut != null)
		{
			onMoveOut(id);
		}
	}

	public void AllMoveIn()
	{
		isAllMoveIn = true;
		if (onMoveIn != null)
		{
			onMoveIn(id);
		}
	}

	public void Display(long inId, string message, int backgroundLength, float inSpeed = 300f)
	{
		id = inId;
		text = message;
		speed = inSpeed;
		textLength = LB_text.width;
		locPos = Vector3.zero;
		locPos.x = 300f;
		// For example, text 200 wide, a background of 600 and speed 300 give thresholds of -200
		// and -800, reached after about 1.67 and 3.67 seconds.
		displayAllPos = -textLength;
		moveOutPos = -textLength - backgroundLength;
	}

	private void UpdatePos()
	{
		locPos.x -= speed * Time.deltaTime;
		if (!isAllMoveIn && locPos.x < (float)displayAllPos)
		{
			AllMoveIn();
		}
		if (!isAllMoveOut && locPos.x < (float)moveOutPos)
		{
			AllMoveOut();
		}
		base.transform.localPosition = locPos;
	}

	public void Release()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void Update()
	{
		UpdatePos();
	}
}
