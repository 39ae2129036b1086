/*
 * An effect that attaches to a target with its configured offset, rotation and scale, and starts
 * its particles advanced by startTime. It ends itself once duration seconds have passed, or keeps
 * running while duration is negative. Placed in the editor outside play mode, it previews at its
 * parent and deletes itself when done instead of only stopping.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SimpleVfx : VfxBase
{
    [TooltipAttribute("-1 means loop")]
    public float duration = -1;

    public Vector3 offset = Vector3.zero;
    public Vector3 rotation = Vector3.zero;
    public Vector3 scale = Vector3.one;

    public float startTime = 0;
    public bool oneShot = false;
    public string dummyKey;

    protected bool autoDelete = false;

    bool played = false;

    void Awake()
    {
        // True only in the editor outside play mode, where ExecuteInEditMode makes Awake run as
        // well.
        autoDelete = Application.isEditor && !Application.isPlaying;
        if (autoDelete)
            Play(transform.parent);
    }

    void OnDisable()
    {
        // Stops a one-shot effect when it is disabled after having played.
        if (oneShot && played)
            Stop();
    }


    public override void Play(Transform target)
    {
        Attach(target, offset, rotation, scale);
        this.PlayImpl(startTime);
        this.played = true;
    }

    /// <summary>
    /// Resolves the target's dummy point by dummyKey and plays there; unlike the base version, it
    /// does not keep the target.
    /// </summary>
    public override void Play(IVfxTarget target)
    {
        Play(target.GetDummyPoint(this.dummyKey));
    }

    #region 消失
    void Update()
    {
        // Ends once IsPlaying is false or the time since start exceeds duration. For example,
        // duration 2 started at 10 s ends on the first frame after 12 s.
        if (!IsPlaying || ((duration >= 0) && (Time.time - StartTime > duration)))
        {
            OnFinish();
        }
    }

    public void OnFinish()
    {
        if (autoDelete)
            Delete();
        else
            Stop();
    }

    #endregion 消失
}
