using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A looping sprite animation, such as a busy icon: the UISprite on the same object steps,
/// framesPerSecond times a second, through its atlas's sprites whose names start with namePrefix,
/// in name order. RebuildSpriteList gathers those frames anew and starts from the first.
/// </summary>
public class SpriteAnimation : MonoBehaviour
{
	public string namePrefix = string.Empty;
	public int framesPerSecond = 10;

	private UISprite mSprite;
	private List<string> mSpriteNames = new List<string>();
	private int mIndex;
	private float mDelta;

	public void RebuildSpriteList()
	{
		if (mSprite == null)
		{
			mSprite = GetComponent<UISprite>();
		}
		mSpriteNames.Clear();
		mIndex = 0;
		mDelta = 0f;
		if (mSprite == null || mSprite.atlas == null)
		{
			return;
		}
		foreach (string spriteName in mSprite.atlas.spriteNames)
		{
			if (spriteName.StartsWith(namePrefix))
			{
				mSpriteNames.Add(spriteName);
			}
		}
		mSpriteNames.Sort();
		if (mSpriteNames.Count > 0)
		{
			mSprite.spriteName = mSpriteNames[0];
		}
	}

	private void Update()
	{
		if (mSpriteNames.Count < 2 || framesPerSecond <= 0)
		{
			return;
		}
		float rate = 1f / framesPerSecond;
		mDelta += Time.deltaTime;
		while (mDelta >= rate)
		{
			mDelta -= rate;
			mIndex = (mIndex + 1) % mSpriteNames.Count;
			mSprite.spriteName = mSpriteNames[mIndex];
		}
	}
}
