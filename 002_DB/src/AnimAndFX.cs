/*
 * Runs one configurable piece of visual feedback for a MonoBehaviour. After an optional wait it
 * spawns or re-shows a prefab, despawns a named child, toggles objects, drives a legacy Animation
 * clip and sets one Animator parameter, in that order. Activate works out the wait and then either
 * runs InternalActivate at once or schedules it as a coroutine on the caller. Init must run first,
 * because the Animator step is skipped while the cached parameter hash is zero. A non-detached
 * spawned object is kept in _spawnObj and reused across activations until Destroy or the pool's
 * reset callback clears it.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class AnimAndFX
{

	/// <summary>
	/// Cross-fade duration in seconds, used by the CrossFade action.
	/// </summary>
	public const float AnimFadeTime = 0.5f;

	/// <summary>
	/// Chooses where a step acts. None skips the step and OriginalObject uses the assigned
	/// reference. SpawnedObject looks for a direct child with the reference's name under spawnPos,
	/// or under the parent when spawnPos is unset.
	/// </summary>
	public enum ActionTarget
	{
		None,
		OriginalObject,
		SpawnedObject,
	}

	public enum AnimAction
	{
		Play,
		CrossFade,
		Stop,
		Reverse,
		PlayOnce,
		StopAtBegin,
	}

	public enum AnimatorParameter
	{
		None,
		Float,
		Int,
		Bool,
		Trigger,
	}

	/// <summary>
	/// Rotation given to a spawned prefab. ZUp and ZDown use fixed rotations of 270 and 90 degrees
	/// about X, and MapUp uses the identity rotation.
	/// </summary>
	public enum Rotation
	{
		BaseOnSpawnPos,
		BaseOnParent,
		ZUp,
		ZDown,
		MapUp, 
	}

	/// <summary>
	/// Seconds to wait before the step runs; Activate adds the clip length to it in some cases.
	/// </summary>
	public float delay = 0f;
	public GameObject spawnPrefab = null;
	public Vector3 spawnScale = Vector3.one;
	public bool spawnObjDetach = false;
	public Transform spawnPos = null;
	public Rotation spawnRotation = Rotation.BaseOnSpawnPos;
	public GameObject despawn = null;
	public ActionTarget activateTarget = ActionTarget.None;
	public GameObject activate = null;
	public ActionTarget deactivateTarget = ActionTarget.None;
	public GameObject deactivate = null;
	public ActionTarget animationTarget = ActionTarget.None;
	public Animation animObj = null;
	public AnimAction animAction = AnimAction.Play;
	public AnimationClip animClip = null;

    /// <summary>
    /// Playback speed applied to the clip state; it is set through MinAnimTime and negated for
    /// Reverse.
    /// </summary>
    private float _animSpeedFactor = 1.0f;

    public float MinAnimTime
    {
        // Speeds the clip up so it lasts value seconds when it is longer than that, and otherwise
        // restores normal speed. For example, a 2 s clip with value 0.5 gets a factor of 4.
        // Nothing changes when animObj is unset or has no state for the clip.
        set   // min play this animation time
        {
            if (animObj == null)
                return;
            AnimationState anim = animObj[animClip.name];
            if (anim)
            {
                if (anim.length > 0 && anim.length > value)
                {
                    this._animSpeedFactor = anim.length / value;
                }
                else
                {
                    this._animSpeedFactor = 1.0f;
                }
            }
        }
    }


	public ActionTarget animatorTarget = ActionTarget.None;
	public Animator animator = null;
	public string animatorParameterString = "";
	public AnimatorParameter animatorParameterType = AnimatorParameter.None;
	public float animatorFloat = 0.0f;
	public int animatorInt = 0;
	public bool animatorBool = false;
    public bool destroySpawnObjOnParticleLife = true;
    public bool despawnObjOnParticleLife = true;          // whether to destroy the particle while particle finish

	/// <summary>
	/// Spawned instance reused by later activations; it stays null for detached spawns.
	/// </summary>
	private GameObject _spawnObj = null;
	/// <summary>
	/// Set after the first PlayOnce, so that clip plays once per instance of this class.
	/// </summary>
	private bool _played = false;
	/// <summary>
	/// Zero until Init hashes the parameter name, and the Animator step is skipped while it is
	/// zero.
	/// </summary>
	private int _animatorParameterHash = 0;

    /// <summary>
    /// Waits inWait seconds and then runs the full step; Activate starts it as a coroutine on the
    /// parent.
    /// </summary>
    IEnumerator DelayActivate(MonoBehaviour inParent, float inWait)
    {
        yield return new WaitForSeconds(inWait);
        this.InternalActivate(inParent);
    }

    /// <summary>
    /// OriginalObject toggles the reference itself. Any other target toggles a direct child with
    /// the reference's name under spawnPos or inParent, and does nothing if no such child exists.
    /// </summary>
    void SetActive(Transform inParent, ActionTarget inAction, GameObject inTarget, bool inActive)
    {
        if (inAction == ActionTarget.OriginalObject)
        {
            inTarget.SetActive(inActive);
        }
        else
        {
            Transform trans = (this.spawnPos) ? this.spawnPos.Find(inTarget.name) : inParent.Find(inTarget.name);
            if (trans)
                trans.gameObject.SetActive(inActive);
        }
    }

    private static Quaternion RotationZUp = Quaternion.Euler(270, 0, 0);
    private static Quaternion RotationZDown = Quaternion.Euler(90, 0, 0);

    /// <summary> Internal execution of animation, fx and the gameobject activation.
    /// </summary>
    /// <param name="inParent">MonoBehavior Receiving Parent.</param>
    private void InternalActivate(MonoBehaviour inParent)
    {
        if (this.spawnPrefab)
        {
            // Spawns when detached, which makes a new object every time, or when no kept instance
            // exists; otherwise the kept instance is shown again.
            if (this.spawnObjDetach || this._spawnObj == null)
            {//spawn a new one
                GameObject newObj = null;
                Transform spawnPos = this.spawnPos ? this.spawnPos.transform : inParent.transform;

                Transform root = null;
                PrefabManager.NotifyReset handle = null;
                // Only non-detached spawns are parented to the spawn point and register
                // NotifyReset, so the pool can tell this object its instance is gone.
                if (!this.spawnObjDetach)
                {
                    root = spawnPos;
                    handle = this.NotifyReset;
                }

                switch (this.spawnRotation)
                {
                    case Rotation.BaseOnSpawnPos:
                        newObj = PrefabManager.Instance.Spawn(this.spawnPrefab, root, spawnPos.position, spawnPos.rotation, handle);
                        break;
                    case Rotation.BaseOnParent:
                        newObj = PrefabManager.Instance.Spawn(this.spawnPrefab, root, spawnPos.position, inParent.transform.rotation, handle);
                        break;

                    case Rotation.ZUp:
                        newObj = PrefabManager.Instance.Spawn(this.spawnPrefab, root, spawnPos.position,
                            RotationZUp, handle);
                        break;
                    case Rotation.ZDown:
                        newObj = PrefabManager.Instance.Spawn(this.spawnPrefab, root, spawnPos.position,
                            RotationZDown, handle);
                        break;
                    case Rotation.MapUp:
                        Quaternion rotation = Quaternion.identity;
                        newObj = PrefabManager.Instance.Spawn(this.spawnPrefab, root, spawnPos.position,
                            rotation, handle);
                        break;
                }
                if (newObj)
                {
                    // Renaming to the prefab name lets the name-based child lookups of later steps
                    // find the spawned object.
                    newObj.transform.localScale = this.spawnScale;
                    newObj.name = this.spawnPrefab.name;
                    if (!this.spawnObjDetach)
                    {
                        // Store the newobj into the local store.
                        this._spawnObj = newObj;
                    }
                }
            }
            else
            {
                // make it visible
                this._spawnObj.SetActive(true);
            }
        }

        // despawn object
        if (this.despawn)
        {
            // Only a direct child with the despawn object's name is found. It is unparented before
            // the possibly delayed destroy, so it no longer follows the parent and is not found
            // again.
            Transform p = (this.spawnPos) ? this.spawnPos.Find(this.despawn.name) : inParent.transform.Find(this.despawn.name);
            if (p)
            {
                p.parent = null;
                // With despawnObjOnParticleLife set, emission stops first and the destroy waits
                // for the longest particle lifetime, so live particles can fade out.
                PrefabManager.Instance.Destroy(p.gameObject, this.despawnObjOnParticleLife ? this.StopParticles(p.gameObject) : 0f);
            }
        }

        // activate
        if (this.activate && this.activateTarget != ActionTarget.None)
        {
            this.SetActive(inParent.transform, this.activateTarget, this.activate, true);
        }
        // deactivate
        if (this.deactivate && this.deactivateTarget != ActionTarget.None)
        {
            this.SetActive(inParent.transform, this.deactivateTarget, this.deactivate, false);
        }

        //  animation target.
        if (this.animObj && this.animationTarget != ActionTarget.None)
        {
            Animation animObj = this.animObj;
            // Falls back to the assigned Animation when no child with its name is found.
            if (this.animationTarget == ActionTarget.SpawnedObject)
            {
                Transform trans = (this.spawnPos) ? this.spawnPos.Find(this.animObj.name) : inParent.transform.Find(this.animObj.name);
                if (trans)
                {
                    animObj = trans.GetComponent<Animation>();
                }
            }
            if (animObj)
            {
                // Each play branch applies the speed factor to the clip state before starting the
                // clip.
                if (this.animClip && this.animAction == AnimAction.Play)
                {
                    AnimationState anim = animObj[animClip.name];
                    anim.speed = this._animSpeedFactor;
                    animObj.Play(this.animClip.name);
                }
                else if (this.animClip && this.animAction == AnimAction.CrossFade)
                {
                    AnimationState anim = animObj[animClip.name];
                    anim.speed = this._animSpeedFactor;
                    animObj.CrossFade(this.animClip.name, AnimAndFX.AnimFadeTime);
                }
                else if (this.animClip && this.animAction == AnimAction.Reverse)
                {
                    AnimationState anim = animObj[animClip.name];
                    // A negative speed, with time set to the clip length, plays the clip from its
                    // end to its start.
                    anim.speed = -this._animSpeedFactor;
                    anim.time = anim.length;
                    animObj.Play(this.animClip.name);
                }
                else if (this.animClip && this.animAction == AnimAction.PlayOnce && !this._played)
                {
                    // Runs only on the first activation; later ones with PlayOnce fall through to
                    // the final Stop branch.
                    AnimationState anim = animObj[animClip.name];
                    anim.speed = this._animSpeedFactor;
                    animObj.Play(this.animClip.name);
                    this._played = true;
                }
                else if (this.animAction == AnimAction.StopAtBegin)
                {
                    // Rewind and Sample pose the object at the clip start before stopping, so it
                    // rests on the first frame.
                    animObj.Rewind();
                    animObj.Sample();
                    animObj.Stop();
                }
                else
                {
                    // Reached by the Stop action, by any action with no clip, and by PlayOnce
                    // after it has played.
                    animObj.Stop();
                }
            }
        }
        // animator
        if (this.animator != null && this._animatorParameterHash != 0 && this.animatorTarget != ActionTarget.None)
        {
            Animator a = this.animator;
            // As with the Animation step, a missing named child leaves the assigned Animator in
            // use.
            if (this.animatorTarget == ActionTarget.SpawnedObject)
            {
                Transform trans = (this.spawnPos) ? this.spawnPos.Find(this.animator.name) : inParent.transform.Find(this.animator.name);
                if (trans)
                {
                    a = trans.GetComponent<Animator>();
                }
            }
            if (a)
            {
                // The None type leaves the switch without setting anything.
                switch (this.animatorParameterType)
                {
                    case AnimatorParameter.Float:
                        a.SetFloat(this._animatorParameterHash, this.animatorFloat);
                        break;
                    case AnimatorParameter.Int:
                        a.SetInteger(this._animatorParameterHash, this.animatorInt);
                        break;
                    case AnimatorParameter.Bool:
                        a.SetBool(this._animatorParameterHash, this.animatorBool);
                        break;
                    case AnimatorParameter.Trigger:
                        a.SetTrigger(this._animatorParameterHash);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Returns the total wait before the step runs. That wait is delay plus the clip length, but
    /// the length is added only for a playing action whose Animation sits on inParent itself. For
    /// example, delay 0.5 with a 1.5 s clip on the parent gives 2.0, and the step then runs via
    /// coroutine after 2 seconds. A wait of 0 runs the step immediately, and a null parent returns
    /// 0 and does nothing.
    /// </summary>
    public float Activate(MonoBehaviour inParent)
    {
        if (!inParent)
            return 0;
        System.Single waitTime = this.delay;
        if (this.animObj && this.animClip &&
            (this.animAction == AnimAction.Play ||
             this.animAction == AnimAction.CrossFade ||
             this.animAction == AnimAction.Reverse ||
             (this.animAction == AnimAction.PlayOnce && !this._played)
            )
           )
        {
            AnimationState anim = this.animObj[this.animClip.name];
            waitTime += (this.animObj.transform == inParent.transform)?anim.length:0;
        }
        // Only delay when the delay time is greater than zero.
        if (waitTime > 0)
        {
            inParent.StartCoroutine(DelayActivate(inParent, waitTime));
        }
        else
        { // activate immediately
            this.InternalActivate(inParent);
        }
        return waitTime; //total timing 
    }

    /// <summary> Initialize this class.
    /// </summary>
    public void Init()
    {
        // Needs an Animator, a parameter type and a non-empty name; otherwise the hash stays zero
        // and the Animator step never runs.
        if (this.animator != null && this.animatorParameterType != AnimatorParameter.None && this.animatorParameterString.Length > 0)
        {
            this._animatorParameterHash = Animator.StringToHash(this.animatorParameterString);
        }
    }

    /// <summary> Stop the particle emitters within the object and its children
    /// </summary>
    /// <param name="inObject">Object to search for particle emitters.</param>
    /// <returns>Particle lifetime.</returns>
    float StopParticles(GameObject inObject)
    {
        if (inObject == null)
            return 0f;
        // Disabled legacy emitters are skipped, while every particle system has its emission
        // turned off. The largest lifetime becomes the delay: for example, maxEnergy 2 and
        // startLifetime 3 give 3 seconds.
        float lifeTime = 0f;
        ParticleEmitter[] emitters = inObject.GetComponentsInChildren<ParticleEmitter>();
        foreach (ParticleEmitter emitter in emitters)
        {
            if (!(emitter.enabled))
            {
                continue;
            }
            emitter.emit = false;
            lifeTime = Mathf.Max(lifeTime, emitter.maxEnergy);
        }

        ParticleSystem[] systems = inObject.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem s in systems)
        {
            s.enableEmission = false;
            lifeTime = Mathf.Max(lifeTime, s.startLifetime);
        }
        return lifeTime;
    }

    /// <summary> Clean up function of this class.
    /// </summary>
    public void Destroy()
    {
        if (this._spawnObj)
        {
            // Unparented before the delayed destroy. The reference is then cleared, so the next
            // activation spawns a fresh instance.
            this._spawnObj.transform.parent = null;
            PrefabManager.Instance.Destroy(this._spawnObj, this.destroySpawnObjOnParticleLife ? StopParticles(this._spawnObj) : 0);
            this._spawnObj = null;
        }
    }

    /// <summary>
    /// Called by the pool through the handle registered at spawn; clearing the reference makes the
    /// next activation spawn a new instance.
    /// </summary>
    private void NotifyReset(GameObject inReset)
    {
        this._spawnObj = null;
    }
}
