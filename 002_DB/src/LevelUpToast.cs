/*
 * Shows a level-up message with a visual effect for two seconds. SeedData takes the text as a
 * string; Play creates the effect under this toast and points the child RenderQueueModifier at the
 * content label with type BACK. After two seconds it deletes the effect and marks itself played;
 * FastPlay runs the same animation.
 */
using UnityEngine;
using System.Collections;

public class LevelUpToast : ToastDialog {

	public UILabel content;
    private const string vfxPath = "Prefab/VFX/exp01";
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public override void SeedData (object args)
	{
		content.text = args as string;
	}
	
	public override void Play ()
	{
		isplaying = true;
        StartCoroutine(Animation());
	}

    IEnumerator Animation()
    {
        long fxHandle = VfxManager.Instance.CreateAndPlay(vfxPath, transform);
        RenderQueueModifier modifier = GetComponentInChildren<RenderQueueModifier>();
        modifier.m_target = content;
        modifier.m_type = RenderQueueModifier.RenderType.BACK;

        yield return new WaitForSeconds(2f);
        VfxManager.Instance.Delete(fxHandle);
        isplaying = false;
        played = true;
    }
}
