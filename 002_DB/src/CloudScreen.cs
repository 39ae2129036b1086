/*
 * Shows a cloud cover over the city and tile cameras and later lifts it. CoverCloud activates the
 * object, plays the cover animation and, through SetCameraState, caches both cameras' zoom
 * settings before pushing them to fixed targets. PokeCloud starts the exit animation, runs
 * ResetCameraState and hands OnCompleteHandler to the shared trigger, which hides the object,
 * restores the cached speeds and maximums, and runs the caller's callback.
 */
using UnityEngine;
using System.Collections;

public class CloudScreen : MonoBehaviour
{
    public GameObject showCloud;
    public Animator animator;
    public float duration = 1f;
    public float ccTarZoom = 2000f;
    public float tcTarZoom = 20f;

    private float cacheCCZoom;
    private float cacheCCZoomSpeed;
    private float cacheCCMaxZoom;
    private float cacheTCZoom;
    private float cacheTCZoomSpeed;
    private float cacheTCMaxZoom;

    public CloudAnimationTrigger trigger;
    /// <summary>
    /// Callback passed to PokeCloud, held until OnCompleteHandler runs it once and clears it.
    /// </summary>
    System.Action OnPokeCallBack = null;

    public void CoverCloud(System.Action callBack)
    {
        AudioManager.Instance.PlaySound("sfx_switch_city_kingdom");
        HadCloud = true;
        NGUITools.SetActive(gameObject, true);
        NGUITools.SetActive(showCloud, true);
        animator.Play("CoverCloud");
        SetCameraState(duration);

        // Both handlers are cleared first so one left by an earlier PokeCloud cannot fire during
        // this cover; the new callback is stored only when GameEngine.IsAvailable.
        trigger.OnEndHandler = null;
        trigger.OnStartHandler = null;

        if (GameEngine.IsAvailable)
        {
            trigger.OnEndHandler = callBack;
        }
    }

    public bool HadCloud { get; private set; }

    private void OnAimationStart()
    {
    }

    private void SetCameraState(float time)
    {
        // Current values are cached before being overwritten, because OnCompleteHandler writes the
        // cached speeds and maximums back; caching after the writes would restore the target
        // values instead.
        cacheCCZoom = UI.UIManager.inst.cityCamera.TargetZoom;
        cacheCCZoomSpeed = UI.UIManager.inst.cityCamera.zoomSmoothFactor;
        cacheCCMaxZoom = UI.UIManager.inst.cityCamera.zoomMaxDis;
        UI.UIManager.inst.cityCamera.zoomMaxDis = ccTarZoom;
        UI.UIManager.inst.cityCamera.TargetZoom = ccTarZoom;
        UI.UIManager.inst.cityCamera.zoomSmoothFactor = time;

        cacheTCZoom = UI.UIManager.inst.tileCamera.Size;
        cacheTCZoomSpeed = UI.UIManager.inst.tileCamera.m_ZoomDuration;
        cacheTCMaxZoom = UI.UIManager.inst.tileCamera.m_MaxSize;
        UI.UIManager.inst.tileCamera.m_MaxSize = tcTarZoom;
        UI.UIManager.inst.tileCamera.ZoomTarget = tcTarZoom;
        UI.UIManager.inst.tileCamera.m_ZoomDuration = time;
    }

    public void PokeCloud(System.Action callBack = null)
    {
        // With the object inactive there is no cover to lift, so a second poke or a poke without a
        // cover does nothing.
        if (!gameObject.activeSelf)
            return;

		animator.SetTrigger ("Exit");

        StartCoroutine(ResetCameraState());

        if (GameEngine.IsAvailable)
        {
            // Drops a CoverCloud callback that has not fired yet, then routes completion through
            // OnStartHandler, so OnCompleteHandler runs on the trigger's next start event rather
            // than its end event.
            trigger.OnEndHandler = null;
            trigger.OnStartHandler = null;
            trigger.OnStartHandler = new System.Action(OnCompleteHandler);
            OnPokeCallBack = callBack;
        }
    }

    public IEnumerator ResetCameraState()
    {
        // Holds the cover zoom with a smoothing value of 0 for one frame, then aims back at
        // zoomStartDis using duration; the tile camera repeats the same two-frame pattern toward
        // NormalSize.
        UI.UIManager.inst.cityCamera.zoomSmoothFactor = 0;
        UI.UIManager.inst.cityCamera.TargetZoom = ccTarZoom;
        yield return new WaitForEndOfFrame();
        UI.UIManager.inst.cityCamera.zoomSmoothFactor = duration;
        UI.UIManager.inst.cityCamera.TargetZoom = UI.UIManager.inst.cityCamera.zoomStartDis;

        UI.UIManager.inst.tileCamera.m_ZoomDuration = 0;
        UI.UIManager.inst.tileCamera.ZoomTarget = tcTarZoom;
        yield return new WaitForEndOfFrame();
        UI.UIManager.inst.tileCamera.m_ZoomDuration = duration;
        UI.UIManager.inst.tileCamera.ZoomTarget = UI.UIManager.inst.tileCamera.NormalSize;
    }

    private void OnCompleteHandler()
    {
        NGUITools.SetActive(gameObject, false);
        UI.UIManager.inst.cityCamera.zoomSmoothFactor = cacheCCZoomSpeed;
        UI.UIManager.inst.cityCamera.zoomMaxDis = cacheCCMaxZoom;
        UI.UIManager.inst.tileCamera.m_ZoomDuration = cacheTCZoomSpeed;
        UI.UIManager.inst.tileCamera.m_MaxSize = cacheTCMaxZoom;
        HadCloud = false;
        if (OnPokeCallBack != null)
        {
            OnPokeCallBack();
            OnPokeCallBack = null;
        }
    }
}
