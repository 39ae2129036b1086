using UnityEngine;

/// <summary>
/// Puts the sprite at the path on a UI2DSprite; the widget is left empty until it arrives, and
/// stays empty when none does.
/// </summary>
public class UI2DSpriteBuilder : BaseBuilder
{
	private UI2DSprite uiSprite;

	protected override void Prepare()
	{
		uiSprite = Target.GetComponent<UI2DSprite>();
		IsSuccess = false;
	}

	protected override string GetPath()
	{
		return ImageName;
	}

	protected override System.Type GetResourceType()
	{
		return typeof(Sprite);
	}

	protected override void ResultHandler(Object result)
	{
		Sprite sprite = result as Sprite;
		IsSuccess = sprite != null;
		uiSprite.sprite2D = sprite;
	}

	protected override void Clear()
	{
		if (uiSprite != null)
		{
			uiSprite.sprite2D = null;
			uiSprite = null;
		}
	}
}
