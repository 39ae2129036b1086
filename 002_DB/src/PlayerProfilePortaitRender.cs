/*
 * Portrait tile: Init loads the texture for index (4 gives Texture/Hero/player_portrait_4);
 * HighLight hides zBlock and scales the tile to 1.1, and Normal restores both.
 */
using UnityEngine;

public class PlayerProfilePortaitRender : MonoBehaviour {

    const string PATH_PRE = "Texture/Hero/player_portrait_";
	public int index;

	public GameObject zBlock;
	public UITexture  texture;

	public void Init()
	{
        BuilderFactory.Instance.HandyBuild(this.texture, PATH_PRE + this.index);
	}

	public void Normal()
	{
		this.zBlock.SetActive (true);
		this.transform.localScale = Vector3.one;
	}

	public void HighLight()
	{
		this.zBlock.SetActive (false);
		this.transform.localScale = Vector3.one * 1.1f;
	}
}
