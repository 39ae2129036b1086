using UnityEngine;

/// <summary>
/// Shows a sprite of an atlas on a UISprite. The path names the atlas's view and the sprite in it:
/// "GUI/Atlas/common/icon_gold" is the sprite "icon_gold" of the atlas at "GUI/Atlas/common". With
/// needTempIcon, or when the atlas does not load, the placeholder sprite of MissingAtlas shows.
/// </summary>
public class UISpriteBuilder : BaseBuilder
{
	private UISprite uiSprite;

	protected override void Prepare()
	{
		uiSprite = Target.GetComponent<UISprite>();
		IsSuccess = false;
		if (needTempIcon)
		{
			ShowMissing();
		}
	}

	/// <summary>
	/// The atlas part of the path; empty when the path has no folder, so nothing is loaded.
	/// </summary>
	protected override string GetPath()
	{
		int slash = ImageName == null ? -1 : ImageName.LastIndexOf('/');
		return slash < 0 ? string.Empty : ImageName.Substring(0, slash);
	}

	protected override System.Type GetResourceType()
	{
		return typeof(GameObject);
	}

	protected override void ResultHandler(Object result)
	{
		GameObject go = result as GameObject;
		UIAtlas atlas = go != null ? go.GetComponent<UIAtlas>() : null;
		IsSuccess = atlas != null;
		if (IsSuccess)
		{
			uiSprite.atlas = atlas;
			uiSprite.spriteName = ImageName.Substring(ImageName.LastIndexOf('/') + 1);
		}
		else
		{
			ShowMissing();
		}
	}

	protected override void Clear()
	{
		uiSprite = null;
	}

	private void ShowMissing()
	{
		uiSprite.atlas = MissingAtlas;
		uiSprite.spriteName = MissingSpriteName;
	}
}
