// Stand-in for NGUI's sprite widgets: UIBasicSprite (fill amount), UISprite (a named sprite of a
// UIAtlas), UI2DSprite (an engine Sprite), UITexture (a texture) and UIAtlas. Nothing is drawn; each
// keeps what it shows in serialized fields.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	[SerializeField]
	protected float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}

public class UISprite : UIBasicSprite
{
	[SerializeField]
	UIAtlas mAtlas;
	[SerializeField]
	string mSpriteName;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}
}

public class UI2DSprite : UIBasicSprite
{
	public Sprite sprite2D;
}

public class UITexture : UIBasicSprite
{
	[SerializeField]
	Texture mTexture;

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}
}

/// <summary>An atlas of named sprites; with nothing drawn, it keeps only their names.</summary>
public class UIAtlas : MonoBehaviour
{
	/// <summary>The names of the sprites it holds; a placeholder atlas holds none.</summary>
	public List<string> spriteNames = new List<string>();
}
