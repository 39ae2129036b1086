/*
 * Runs an actor's melee action as a chain of coroutines. Act records the target, the current
 * position and the facing, then starts MeleeAttack. MeleeAttack walks up to the target (ShiftTo),
 * starts the onAttack effects, waits until FinishAttack clears _attacking, walks back (ShiftBack)
 * and turns to the saved facing. Walk and SelfTurn each make one frame of progress and return true
 * once done, so the coroutines call them once per frame until they finish. The effect arrays are
 * initialised in Awake and destroyed in OnDestroy.
 */
using UnityEngine;
using System.Collections;

public class Actor : MonoBehaviour
{
	public AnimAndFX[] onShiftPosition;
	public AnimAndFX[] onAttack;
	public AnimAndFX[] onSpecialAttack;
	public AnimAndFX[] onHit;

	private Animator _animator;
	/// <summary>
	/// True while the onAttack effects play; MeleeAttack waits each frame until FinishAttack sets
	/// it back to false.
	/// </summary>
	private bool _attacking;
	private Transform _cacheForm;
	/// <summary>
	/// Non-null while an action sequence runs, which makes Act ignore new requests until
	/// MeleeAttack clears it at the very end.
	/// </summary>
	private Actor _actionTarget;

	public Vector3 centerToPivot = new Vector3(0f, 0.5f, 0f);
	public float moveSpeed = 4f;
	public float turnSpeed = 2000f;
	public float meleeRange = 1f;

	/// <summary>
	/// Captured by Act so that ShiftBack can return here and the last step can turn back to
	/// _originalDir.
	/// </summary>
	private Vector3 _originalPosition = Vector3.zero;
	private Vector3 _originalDir = Vector3.forward;

	/// <summary>
	/// Animator parameter and state hashes, computed once so that calls such as SetFloat need not
	/// hash strings every frame.
	/// </summary>
	public static int volocityHash = Animator.StringToHash("Velocity");
	public static int attack1Hash = Animator.StringToHash("Attack01");
	public static int attackReadyHash = Animator.StringToHash("AttackReady");
	public static int attackSpecialHash = Animator.StringToHash("AttackSpecial");
	public static int uiIdleHash = Animator.StringToHash("UIIdle");
	public static int battleIdleState = Animator.StringToHash("Base Layer.BattleIdle");

	public enum Action
	{
		Idle = 0,
		Death,
		Run,
		MeleeAttack,
		RangeAttack,
		SpecialAttack
	}

	public Transform CacheForm
	{
		get
		{
			// Caches the Transform on first access, and every movement helper reads it through
			// this property.
			if (_cacheForm == null)
			{
				_cacheForm = transform;
			}
			return _cacheForm;
		}
	}

	public Actor ActionTarget
	{
		get
		{
			return _actionTarget;
		}
		set
		{
			_actionTarget = value;
		}
	}

	public void Act(Actor inTarget, Action inAction)
	{
		// Nothing happens with no target, or while a previous sequence has not yet cleared
		// _actionTarget.
		if (inTarget == null || _actionTarget != null)
		{
			return;
		}

		_actionTarget = inTarget;
		_originalPosition = CacheForm.position;
		_originalDir = CacheForm.forward;
		StartCoroutine(MeleeAttack());
	}

	public bool Walk(Vector3 inDestination, float inRange, Vector3 inFaceDir)
	{
		bool turned = true;
		bool arrived = true;
		// The most the actor may move this frame; for example, moveSpeed 4 at a deltaTime of 0.02
		// gives a step of 0.08.
		float step = moveSpeed * Time.deltaTime;
		float distance = Utils.LineToSphereTest(CacheForm.position, CacheForm.forward, step, inDestination, inRange);

		// A positive distance from the sphere test is how far to move to reach the range, so the
		// actor moves that far and counts as arrived. A negative one means it is still out of
		// reach, so it moves the whole step and is not arrived. Zero moves nothing, turns nothing
		// and returns true.
		if (distance > 0f)
		{
			turned = SelfTurn(inFaceDir);
			CacheForm.Translate(CacheForm.forward * distance, Space.World);
		}
		else if (distance < 0f)
		{
			turned = SelfTurn(inFaceDir);
			arrived = false;
			CacheForm.Translate(CacheForm.forward * step, Space.World);
		}

		return arrived && turned;
	}

	public bool SelfTurn(Vector3 inFaceDir)
	{
		float angle = Utils.AngleAroundAxis(CacheForm.forward, inFaceDir, Vector3.up);
		bool finished = true;

		if (!Mathf.Approximately(angle, 1f))
		{
			// Caps the rotation for this frame at turnSpeed times deltaTime, signed like the
			// angle. With turnSpeed 2000 and a deltaTime of 0.02 the cap is 40, so a 90 angle
			// turns 40 and returns false, while a 30 angle turns fully and returns true.
			float maxTurn = (angle > 0f ? turnSpeed : -turnSpeed) * Time.deltaTime;
			if (Mathf.Abs(angle) > Mathf.Abs(maxTurn))
			{
				finished = false;
				angle = maxTurn;
			}
			CacheForm.Rotate(0f, angle, 0f, Space.World);
		}

		return finished;
	}

	public void PlayOnHit()
	{
		// Plays every onHit effect on this actor. HitTarget calls this on the target.
		foreach (AnimAndFX fx in onHit)
		{
			if (fx != null)
			{
				fx.Activate(this);
			}
		}
	}

	void Awake()
	{
		_animator = GetComponent<Animator>();

		foreach (AnimAndFX fx in onShiftPosition)
		{
			if (fx != null)
			{
				fx.Init();
			}
		}
		foreach (AnimAndFX fx in onAttack)
		{
			if (fx != null)
			{
				fx.Init();
			}
		}
		foreach (AnimAndFX fx in onSpecialAttack)
		{
			if (fx != null)
			{
				fx.Init();
			}
		}
		foreach (AnimAndFX fx in onHit)
		{
			if (fx != null)
			{
				fx.Init();
			}
		}
	}

	void OnDestroy()
	{
		foreach (AnimAndFX fx in onShiftPosition)
		{
			if (fx != null)
			{
				fx.Destroy();
			}
		}
		foreach (AnimAndFX fx in onAttack)
		{
			if (fx != null)
			{
				fx.Destroy();
			}
		}
		foreach (AnimAndFX fx in onSpecialAttack)
		{
			if (fx != null)
			{
				fx.Destroy();
			}
		}
		foreach (AnimAndFX fx in onHit)
		{
			if (fx != null)
			{
				fx.Destroy();
			}
		}
	}

	/// <summary>
	/// Ends the attack phase that MeleeAttack is waiting on and tears down the onAttack effects.
	/// Unless this is called, the sequence never walks back.
	/// </summary>
	public void FinishAttack()
	{
		_attacking = false;
		foreach (AnimAndFX fx in onAttack)
		{
			if (fx != null)
			{
				fx.Destroy();
			}
		}
	}

	private void HitTarget()
	{
		if (_actionTarget != null)
		{
			_actionTarget.PlayOnHit();
		}
	}

	private IEnumerator MeleeAttack()
	{
		// Ends the coroutine at once when Awake found no Animator on this object.
		if (_animator == null)
		{
			yield break;
		}

		yield return StartCoroutine(ShiftTo());

		foreach (AnimAndFX fx in onAttack)
		{
			if (fx != null)
			{
				// _attacking is set only when at least one non-null effect exists. With none, the
				// wait below is skipped and the actor returns at once.
				_attacking = true;
				fx.Activate(this);
			}
		}

		while (_attacking)
		{
			yield return null;
		}

		yield return StartCoroutine(ShiftBack());

		// Turns a little each frame until SelfTurn reports the saved facing is reached.
		while (!SelfTurn(_originalDir))
		{
			yield return null;
		}

		// Clearing the target here is what lets the next Act start a new sequence.
		_actionTarget = null;
	}

	private IEnumerator ShiftTo()
	{
		foreach (AnimAndFX fx in onShiftPosition)
		{
			if (fx != null)
			{
				fx.Activate(this);
			}
		}

		// Follows the target's current position each frame and gives up if the target reference
		// becomes null.
		while (_actionTarget != null)
		{
			Vector3 targetPosition = _actionTarget.CacheForm.position;
			if (Walk(targetPosition, meleeRange, targetPosition - CacheForm.position))
			{
				break;
			}
			yield return null;
		}

		foreach (AnimAndFX fx in onShiftPosition)
		{
			if (fx != null)
			{
				fx.Destroy();
			}
		}
	}

	private IEnumerator ShiftBack()
	{
		foreach (AnimAndFX fx in onShiftPosition)
		{
			if (fx != null)
			{
				fx.Activate(this);
			}
		}

		// A 0.01 radius makes the actor stop almost exactly on the saved position.
		while (!Walk(_originalPosition, 0.01f, _originalPosition - CacheForm.position))
		{
			yield return null;
		}

		foreach (AnimAndFX fx in onShiftPosition)
		{
			if (fx != null)
			{
				fx.Destroy();
			}
		}
	}

	private IEnumerator RunTo()
	{
		while (_actionTarget != null)
		{
			Vector3 previousPosition = CacheForm.position;
			Vector3 targetPosition = _actionTarget.CacheForm.position;
			if (Walk(targetPosition, meleeRange, targetPosition - CacheForm.position))
			{
				break;
			}
			float moved = (CacheForm.position - previousPosition).magnitude;
			// Feeds the actual speed this frame to the Animator. For example, moving 0.08 in 0.02
			// seconds sets Velocity to 4, and it is reset to 0 once the loop ends.
			_animator.SetFloat(volocityHash, moved / Time.deltaTime);
			yield return null;
		}
		_animator.SetFloat(volocityHash, 0f);
	}

	private IEnumerator RunBack()
	{
		while (true)
		{
			Vector3 previousPosition = CacheForm.position;
			if (Walk(_originalPosition, 0.01f, _originalPosition - CacheForm.position))
			{
				break;
			}
			float moved = (CacheForm.position - previousPosition).magnitude;
			_animator.SetFloat(volocityHash, moved / Time.deltaTime);
			yield return null;
		}
		_animator.SetFloat(volocityHash, 0f);
	}
}
