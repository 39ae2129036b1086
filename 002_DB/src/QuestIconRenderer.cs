/*
 * Draws a quest's icon and count from its present, chosen by QuestIconType: a sprite name for 0, a
 * texture loaded through the builder for 1, or an instantiated prefab for 2. UpdateUI hides all
 * three icon kinds first, so only the chosen one shows, and any other type leaves all of them
 * hidden. Clear destroys the prefab children and releases the texture.
 */
using UnityEngine;
using DB;
using I2.Loc;

public class QuestIconRenderer : MonoBehaviour
{

    private const int MAX_SIZE = 310;
	public UILabel count;
	public UISprite questIconSprite;
	public UITexture questIconUITexture;
	public GameObject questIconGameObject;
	public GameObject arrow;
    public GameObject countContainer;
    private GameObject uI2DSpriteIcon;
	private long _questId = 0;
	public void SetData(long questId)
	{
		_questId = questId;
        UpdateUI();
	}

    void UpdateUI()
    {
        // The present is refreshed before its count and flags are read.
        BasePresent quest = Utils.GetBasePresentByQuestID(_questId);
        quest.Refresh();
        count.text = Utils.FormatShortThousands(quest.Count);
        NGUITools.SetActive(countContainer, quest.NeedDisplayCount);
        NGUITools.SetActive(arrow, quest.IsUpgarde);
        NGUITools.SetActive(questIconSprite.gameObject, false);
        NGUITools.SetActive(questIconUITexture.gameObject, false);
        NGUITools.SetActive(questIconGameObject.gameObject, false);
        switch (quest.QuestIconType)
        {
            case 0:
                this.RefreshUISprite(quest.QuestIconPath);
                break;
            case 1:
                this.RefreshUITexture(quest.QuestIconPath);
                break;

            case 2:
                this.RefreshGameObject(quest.QuestIconPath);
                break;
        }
    }

    public void Clear()
    {
        for (int i = 0; i < questIconGameObject.transform.childCount; i++)
        {
            GameObject.Destroy(questIconGameObject.transform.GetChild(i).gameObject);
        }
        BuilderFactory.Instance.Release(questIconUITexture);
    }

    private void RefreshUISprite(string name)
    {
        NGUITools.SetActive(questIconSprite.gameObject, true);
        questIconSprite.spriteName = name;
    }

    private void RefreshUITexture(string path)
    {
        Clear();
        NGUITools.SetActive(questIconUITexture.gameObject, true);
        BuilderFactory.Instance.HandyBuild(questIconUITexture, path, null);
    }

    private void RefreshGameObject(string path)
    {
        // If the prefab fails to load, the container is shown but keeps its previous child,
        // because Clear runs only on success.
        GameObject prefab = AssetManager.Instance.HandyLoad(path) as GameObject;
        NGUITools.SetActive(questIconGameObject.gameObject, true);
		if (prefab != null)
		{
			Clear();
			GameObject child = NGUITools.AddChild(questIconGameObject, prefab);
			child.GetComponent<UI2DSprite>().depth = 3;
			UI2DSprite sprite = child.GetComponent<UI2DSprite>();
            sprite.depth = 4;
            // Fits the sprite within 310 on each side while keeping its aspect ratio. For example,
            // 620x200 becomes 310x100; 200x620 passes the first check and then becomes 100x310.
            if(sprite.width > MAX_SIZE)
            {
                float rate = 310.0f/sprite.width;
                sprite.width = MAX_SIZE;
                sprite.height = (int)(sprite.height*rate);
            }

            if (sprite.height > MAX_SIZE)
            {
                float rate = 310.0f / sprite.height;
                sprite.height = MAX_SIZE;
                sprite.width = (int)(sprite.width * rate);
            }
		}
    }
}
