/*
 * Base dialog for the UI layer. Show and hide toggle the GameObject, and close destroys it. Each
 * *Anim method either runs a short position and alpha tween or, when UseTransition is false, calls
 * its end callback at once. Open and show fade in from alpha 0 to 1; hide and close fade to 0 and
 * then deactivate or destroy the object through their callbacks.
 */
using System.Collections;
using UI;
using UnityEngine;


public abstract class Dialog : UI.Dialog
{
    [HideInInspector]
    public bool UseTransition = true;

    /// <summary>
    /// Tween length in seconds; at 0.01 the transitions finish almost at once.
    /// </summary>
    private float moveAniamtionDuringTime = 0.01f;

    /// <summary>
    /// Does nothing here; a subclass may override it to use param.
    /// </summary>
    public virtual void OpenDialog(Hashtable param = null)
    {
    }

    public virtual void ShowDialog()
    {
        gameObject.SetActive(true);
    }

    public virtual void CloseDialog()
    {
        Destroy(gameObject);
    }

    public virtual void HideDialog()
    {
        gameObject.SetActive(false);
    }

    public virtual void OpenDialogAnim()
    {
        if (UseTransition)
        {
            GetComponent<UIPanel>().alpha = 0;
            UITweener tw2 = UITweener.Begin<TweenPosition>(gameObject, moveAniamtionDuringTime);
            TweenAlpha ta = TweenAlpha.Begin(gameObject, moveAniamtionDuringTime, 1f, 0);
            // Clears earlier listeners first, so a tweener reused from an earlier call does not
            // also fire that call's callback.
            ta.onFinished.Clear();
            // The callback is found by method name, so renaming OpenDialogAnimEndCallback breaks
            // this link without a compile error.
            ta.onFinished.Add(new EventDelegate(this, "OpenDialogAnimEndCallback"));
        }
        else
        {
            OpenDialogAnimEndCallback();
        }
    }

    public virtual void OpenDialogAnimEndCallback()
    {
    }

    public virtual void ShowDialogAnim()
    {
        if (UseTransition)
        {
            GetComponent<UIPanel>().alpha = 0;
            UITweener tw2 = UITweener.Begin<TweenPosition>(gameObject, moveAniamtionDuringTime);
            TweenAlpha ta = TweenAlpha.Begin(gameObject, moveAniamtionDuringTime, 1f, 0);
            ta.onFinished.Clear();
            ta.onFinished.Add(new EventDelegate(this, "ShowDialogAnimEndCallback"));
        }
        else
        {
            ShowDialogAnimEndCallback();
        }
    }

    public virtual void ShowDialogAnimEndCallback()
    {
    }

    public virtual void HideDialogAnim()
    {
        if (UseTransition)
        {
            UITweener tw = UITweener.Begin<TweenPosition>(gameObject, moveAniamtionDuringTime);
            TweenAlpha ta = TweenAlpha.Begin(gameObject, moveAniamtionDuringTime, 0, 0);
            ta.onFinished.Clear();
            ta.onFinished.Add(new EventDelegate(this, "HideDialogAnimEndCallback"));
        }
        else
        {
            HideDialogAnimEndCallback();
        }
    }

    /// <summary>
    /// Deactivates only after the fade, so the dialog stays visible while it fades out.
    /// </summary>
    public virtual void HideDialogAnimEndCallback()
    {
        HideDialog();
    }

    public virtual void CloseDialogAnim()
    {
        if (UseTransition)
        {
            UITweener tw = UITweener.Begin<TweenPosition>(gameObject, moveAniamtionDuringTime);
            TweenAlpha ta = TweenAlpha.Begin(gameObject, moveAniamtionDuringTime, 0, 0);
            ta.onFinished.Clear();
            ta.onFinished.Add(new EventDelegate(this, "CloseDialogAnimEndCallback"));
        }
        else
        {
            CloseDialogAnimEndCallback();
        }
    }

    public virtual void CloseDialogAnimEndCallback()
    {
        CloseDialog();
    }
}
