/*
 * Shows a texture from the path given to Build on the target's UITexture. MissingTexture is shown
 * while loading and whenever the result isn't a Texture2D.
 */
using UnityEngine;

public class Puppet2DBuilder : BaseBuilder
{
    private UITexture uiTexture;

    protected override void Prepare()
    {
        if (Target == null)
        {
            return;
        }
        // The UITexture is looked up only once, so later builds on the same instance skip this
        // placeholder step.
        if (uiTexture == null)
        {
            uiTexture = Target.GetComponent<UITexture>();
            IsSuccess = false;
            uiTexture.mainTexture = MissingTexture;
        }
    }

    protected override void Clear()
    {
        if (uiTexture != null)
        {
            uiTexture.mainTexture = null;
            uiTexture = null;
        }
    }

    protected override string GetPath()
    {
        return ImageName;
    }

    protected override void ResultHandler(Object result)
    {
        Texture2D tex = result as Texture2D;
        if (tex != null)
        {
            IsSuccess = true;
            uiTexture.mainTexture = tex;
        }
        else
        {
            IsSuccess = false;
            uiTexture.mainTexture = MissingTexture;
        }
    }
}
