/*
 * Holds the sprite and label references for a map tile, and Init records its TileType; both
 * IRecycle hooks have empty bodies.
 */
using UnityEngine;

public class Tile : MonoBehaviour, IRecycle
{
	public UISprite Sprite;
	public UISprite SpriteBanner;
	public UILabel LabelLevel;
	public UILabel LabelTitle;

	[HideInInspector]
	public TileType TileType;
	
	public void Init(int tileID, TileType type)
	{
		TileType = type;
	}

	public void OnInitialize()
	{
	}

	public void OnFinalize()
	{
	}
}
