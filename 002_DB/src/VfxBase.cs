/*
 * Base component for pooled visual effects. Play parents the object under a target transform with
 * local placement, activates it and restarts its particle systems, recording the start time and a
 * playing flag. Stop clears the targets, deactivates the object and clears the flag. IsAlive reads
 * that flag, and VfxManager deletes entries that are no longer alive on its periodic sweep.
 * OnFinalize clears the particles.
 */
using System;
using UnityEngine;

public class VfxBase : MonoBehaviour, IVfx, IRecycle
{
    #region IRecycle Members

    public void OnInitialize()
    {
    }

    public void OnFinalize()
    {
        this.ResetSelf();
    }

    #endregion

    #region IVfx Members
    public long Guid { get; set; }

    public bool IsAlive
    {
        // The null checks use Unity's overloaded comparison, so a destroyed component reads as not
        // alive.
        get { return null != this && null != gameObject && this.IsPlaying; }
    }

    public bool IsPlaying
    {
        get { return _isPlaying; }
    }

    GameObject IVfx.gameObject
    {
        get { return this.gameObject; }
    }

    #endregion

    #region Stub implementation of Vfx

    public virtual void Play(Transform target)
    {
        Attach(target, Vector3.zero, Vector3.zero, Vector3.one);
        this.PlayImpl(0);
    }

    /// <summary>
    /// Null targets are ignored; otherwise the target is kept for Target and the effect plays at
    /// its transform.
    /// </summary>
    public virtual void Play(IVfxTarget target)
    {
        if (null == target)
            return;

        this._target = target;
        Play(target.transform);
    }

    public virtual void Pause()
    {
    }

    public virtual void Resume()
    {
    }

    /// <summary>
    /// Clearing the flag makes IsAlive false, so the manager's next sweep removes this effect.
    /// </summary>
    public virtual void Stop()
    {
        this._target = null;
        this._rawTarget = null;
        this.gameObject.SetActive(false);
        this._isPlaying = false;
    }

    public virtual void ResetSelf()
    {
        this.ResetParticles(this.gameObject);
    }

    /// <summary>
    /// Destroys the object directly instead of returning it through the pool.
    /// </summary>
    protected void Delete()
    {
        this.Stop();
        GameObject.Destroy(gameObject);
    }

    #endregion

    #region helper functions

    float _startTime;
    protected float StartTime
    {
        get { return this._startTime; }
    }

    IVfxTarget _target = null;
    protected IVfxTarget Target
    {
        get { return this._target; }
    }

    Transform _rawTarget;
    protected Transform RawTarget
    {
        get { return this._rawTarget; }
    }

    bool _isPlaying = false;
    protected void PlayImpl(float time)
    {
        // Subclasses read the start time, as SimpleVfx does to end after its duration.
        this._startTime = Time.time;
        this._isPlaying = true;

        // Activated before the particle calls so the child systems can play.
        this.gameObject.SetActive(true);
        this.PlayParticles(this.gameObject, time);
    }

    protected void Attach(Transform target, Vector3 offset, Vector3 rotation, Vector3 scale)
    {
        this._rawTarget = target;

        if (null != transform)
        {
            // A null target puts the object at the scene root, so the values that follow then act
            // as world placement.
            transform.parent = this._rawTarget;
            transform.localPosition = offset;
            transform.localRotation = Quaternion.Euler(rotation);
            transform.localScale = scale;
        }
    }

    void PlayParticles(GameObject obj, float time)
    {
        if (obj == null)
            return;
        ParticleSystem[] p = obj.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < p.Length; i++)
        {
            // Simulate fast-forwards each system by time seconds before playback continues; for
            // example, startTime 0.5 shows particles already half a second in.
            p[i].Simulate(time);//simulate internal time , emits particles
            p[i].Play();
        }
    }

    void ResetParticles(GameObject obj)
    {
        if (obj == null)
            return;
        
        ParticleSystem[] p = obj.GetComponentsInChildren<ParticleSystem>();
        
        for (int i = 0; i < p.Length; i++)
        {
            // Clearing live particles makes a reused object start empty.
            p[i].Clear();
        }
    }

    #endregion
}
