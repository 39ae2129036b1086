/*
 * Base for queued toasts: ToastManager calls Init, SeedData, then Play or FastPlay, and polls
 * isplaying and played to detect the end.
 */
using UnityEngine;

public abstract class ToastDialog : MonoBehaviour {
	[HideInInspector]public bool isplaying;
	[HideInInspector]public bool played;
	public virtual void Init(){
        isplaying = false;
        played = false;
	}
	public abstract void SeedData(object args);
	public abstract void Play();
    public virtual void Interrupted() { }
    public virtual void FastPlay()
    {
        Play();
    }
}
