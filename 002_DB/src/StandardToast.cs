/*
 * Slides a standard toast in from above the top of the UI, holds it, and slides it back out. It
 * then releases its icon and marks itself played for ToastManager. SeedData fills the icon and the
 * localized title and content, and nudges one-line content down. Init undoes that nudge, so a
 * dialog reused for the next toast starts from its original layout. Interrupted shortens the hold
 * when another toast is waiting.
 */
using UnityEngine;
using System.Collections;

public class StandardToast : ToastDialog {
	
	public UITexture icon;
	public UILabel title;
	public UILabel content;
    public UISprite bg;

    private float height;
    private Vector3 initPos;
    private Vector3 tarPos;

    private float begintime;

    public float movetime = 0.5f;
    public float showtime = 3f;
    public float fastshowtime = 1f;

    private Vector3 oldPos = Vector3.zero;

    public override void Init()
    {
        base.Init();
        height = bg.height;
        UIRoot uiRoot = UI.UIManager.inst.uiRoot;

        // Half the UIRoot design height, by integer division. A manualHeight of 1536 gives 768, so
        // with a 120-high background the toast starts at y 888 and stops at y 803.
        float pH = uiRoot.manualHeight / 2;

        initPos = new Vector3(0, pH + height, 0);
        tarPos = new Vector3(0, pH + 35, 0);

        transform.localPosition = initPos;
        if (oldPos != Vector3.zero)
        {
            content.transform.localPosition = oldPos;
        }
    }

	public override void SeedData(object args)
	{
        var toastArgs = args as ToastArgs;
        if (toastArgs.data.icon.Length != 0)
        {
            BuilderFactory.Instance.Build(icon, toastArgs.data.icon, null, true);
        }
        title.text = I2.Loc.ScriptLocalization.Get(toastArgs.data.title, false);
        string text = I2.Loc.ScriptLocalization.Get(toastArgs.data.content, false);
        if (toastArgs.para!= null)
        {
            foreach (var item in toastArgs.para)
            {
                // Each para pair replaces every "{key}" in the localized content with the
                // localized value, e.g. {name: x} turns "{name}" into the localized text for x.
                string param = "{" + item.Key + "}";
                text = text.Replace(param, I2.Loc.ScriptLocalization.Get(item.Value, false));
            }
        }
        content.text = text;
        // A label no taller than its font size holds one line. It is lowered by half the font size
        // (12 for size 24), and the original position is kept in oldPos for Init to restore.
        if (content.height <= content.fontSize)
        {
            oldPos = content.transform.localPosition;
            Vector3 pos = oldPos;
            pos.y -= content.fontSize/2;
            content.transform.localPosition = pos;
        }
	}
	
	public override void Play ()
	{
        isplaying = true;
        StartCoroutine(Animation(showtime));
	}

    public override void FastPlay()
    {
        isplaying = true;
        StartCoroutine(Animation(fastshowtime));
    }

    public override void Interrupted()
    {
        var playtime = Time.time - begintime;
        // Shortens only when more than fastshowtime of the normal run remains before the
        // slide-out. With the defaults the limit is 3 + 0.5 - 1 = 2.5 s, so a toast interrupted at
        // 2.6 s finishes unchanged.
        if (playtime < showtime + movetime - fastshowtime)
        {
            StopAllCoroutines();
            StartCoroutine(InterruptedAnimation(fastshowtime));
        }
    }

    IEnumerator Animation(float time)
    {
        begintime = Time.time;
        for(float t = 0; t < movetime;)
        {
            // Clamp01(1 - (movetime - t) / movetime) equals t / movetime: at t = 0.25 with
            // movetime 0.5, the toast is halfway.
            transform.localPosition = Vector3.Lerp(initPos, tarPos, Mathf.Clamp01(1 - (movetime - t) / movetime));
            yield return 0;
            t += Time.deltaTime;
        }
        // The snap covers the last frame, where t passed movetime before the factor reached 1.
        transform.localPosition = tarPos;
        yield return new WaitForSeconds(time);
        for (float t = 0; t < movetime;)
        {
            transform.localPosition = Vector3.Lerp(tarPos, initPos, Mathf.Clamp01(1 - (movetime - t) / movetime));
            yield return 0;
            t += Time.deltaTime;
        }
        transform.localPosition = initPos;

        BuilderFactory.Instance.Release(icon);
        isplaying = false;
        played = true;
    }

    IEnumerator InterruptedAnimation(float time)
    {
        var playtime = Time.time - begintime;
        // If the toast is still sliding in, the rest of the slide runs from the current position
        // over the time left, so the motion does not jump back to the start.
        if (playtime < movetime)
        {
            var tempmovetime = movetime - playtime;
            Vector3 tempinitpos = transform.localPosition;
            for (float t = 0; t < tempmovetime; )
            {
                transform.localPosition = Vector3.Lerp(tempinitpos, tarPos, Mathf.Clamp01(1 - (tempmovetime - t) / tempmovetime));
                yield return 0;
                t += Time.deltaTime;
            }
            transform.localPosition = tarPos;
        }
        yield return new WaitForSeconds(time);
        for (float t = 0; t < movetime; )
        {
            transform.localPosition = Vector3.Lerp(tarPos, initPos, Mathf.Clamp01(1 - (movetime - t) / movetime));
            yield return 0;
            t += Time.deltaTime;
        }
        transform.localPosition = initPos;

        BuilderFactory.Instance.Release(icon);
        isplaying = false;
        played = true;
    }
}
