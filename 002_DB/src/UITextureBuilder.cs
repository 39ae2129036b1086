using UnityEngine;

/// <summary>
/// Puts the texture at the path on a UITexture. With needTempIcon the placeholder texture shows
/// until the texture arrives; a load that gives no texture leaves the placeholder.
/// </summary>
public class UITextureBuilder : BaseBuilder
{
	private UITexture uiTexture;

	protected override void Prepare()
	{
		uiTexture = Target.GetComponent<UITexture>();
		IsSuccess = false;
		if (needTempIcon)
		{
			uiTexture.mainTexture = MissingTexture;
		}
	}

	protected override string GetPath()
	{
		return ImageName;
	}

	protected override System.Type GetResourceType()
	{
		return typeof(Texture);
	}

	protected override void ResultHandler(Object result)
	{
		Texture tex = result as Texture;
		IsSuccess = tex != null;
		uiTexture.mainTexture = IsSuccess ? tex : MissingTexture;
	}

	protected override void Clear()
	{
		if (uiTexture != null)
		{
			uiTexture.mainTexture = null;
			uiTexture = null;
		}
	}
}
