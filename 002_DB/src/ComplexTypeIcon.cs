/*
 * Shows one icon in one of three forms: an NGUI sprite picked by name, a texture built through
 * BuilderFactory, or a prefab loaded and added as a child of a holder object. SetData first hides
 * every form, then stores the image type and sub type. It then builds a path from a prefix chosen
 * by that pair plus the given name, and shows only the matching form. IconRender is a smaller
 * helper that builds or releases a texture on one UITexture.
 */
using System;
using UnityEngine;

public class IconRender : MonoBehaviour
{
    public UITexture iconTexture;

    public void Show(string path)
    {
        BuilderFactory.Instance.HandyBuild(iconTexture, path, null, true);
    }

    public void Hide()
    {
        BuilderFactory.Instance.Release(iconTexture);
    }
}

public class ComplexTypeIcon:MonoBehaviour
{
    //default
    [NonSerialized]
    public ImageType type;
    public SubType subType;
    public UISprite normalSprite;
    public UITexture textureIcon;
    public GameObject gameObjectIcon;

    /// <summary>
    /// Largest width or height, in pixels, allowed for a prefab icon's UI2DSprite; larger sprites
    /// are scaled down keeping their aspect ratio.
    /// </summary>
    public int MAX_SIZE = 310;
    public enum ImageType
    {
        None,
        UISprite,
        UITexture,
        GO
    }

    public enum SubType
    {
        None,
        Items,
        Daily,
        Building
    }

  public  void SetData(string  name, ImageType type, SubType subType)
    {
        HideAll();
        this.type = type;
        this.subType = subType;
        // The fields must be assigned before this call, because GetPath reads this.type and
        // this.subType rather than the arguments.
        string path = GetPath();
        path += name;
        // ImageType.None has no case, so after HideAll nothing is shown.
        switch (type)
        {
            case ImageType.UISprite:
            SetUISprite(path);
            break;

            case ImageType.UITexture:
            SetUITexture(path);
            break;
            case ImageType.GO:
            SetGo(path);
            break;

        }

    }

    private void SetUISprite(string  name)
    {
        // GetPath returns an empty prefix for UISprite, so the name passed to SetData is used as
        // the sprite name unchanged.
        normalSprite.spriteName = name;
        SetChild(normalSprite,true);
    }


    private void SetUITexture(string path)
    {
        BuilderFactory.Instance.HandyBuild(textureIcon, path, null, true);
        SetChild(textureIcon,true);
    }

    private void SetGo(string path)
    {
        // If the load returns null, the holder is still activated but its earlier children are
        // kept.
        var go = AssetManager.Instance.HandyLoad(path, null) as GameObject;
        NGUITools.SetActive(gameObjectIcon,true);
        if (go != null)
        {
            // The texture icon is released and children added earlier under gameObjectIcon
            // are removed.
            Clear();
            for (int i = gameObjectIcon.transform.childCount - 1; i >= 0; i--)
                Destroy(gameObjectIcon.transform.GetChild(i).gameObject);
            GameObject resGo= NGUITools.AddChild(gameObjectIcon, go);
            resGo.GetComponent<UI2DSprite>().depth = 3;
            var sprite = resGo.GetComponent<UI2DSprite>();
            // Width is checked first, then height, so a tall sprite is reduced twice: 400x800
            // becomes 310x620 (scale 0.775), then 155x310 (scale 0.5).
            if (sprite.width > MAX_SIZE)
            {
                var scale = (float)MAX_SIZE / (float)sprite.width;
                sprite.width = MAX_SIZE;
                sprite.height = (int)(sprite.height * scale);
            }
            if (sprite.height > MAX_SIZE)
            {
                var scale = (float)MAX_SIZE / (float)sprite.height;
                sprite.height = MAX_SIZE;
                sprite.width = (int)(sprite.width * scale);
            }
        }
    }

    public void Clear()
    {
        if (textureIcon != null)
        {
            BuilderFactory.Instance.Release(textureIcon);
        }
    }

   



    /// <summary>
    /// Only GO with Building, UITexture with Items and UITexture with Daily get a prefix; every
    /// other pair returns an empty string.
    /// </summary>
    private string GetPath()
    {
        if (type == ImageType.GO)
        {
            if (subType == SubType.Building)
            {
                return "Prefab/UI/BuildingPrefab/ui_";
            }
        }
        else if (type == ImageType.UITexture)
        {
            if (subType == SubType.Items)
            {
                return Utils.GetUITextPath();
            }
            else if (subType == SubType.Daily)
            {
                return "Texture/Daily_reward/";
            }
        }
        return string.Empty;
    }

    private void HideAll()
    {
        if (gameObjectIcon != null)
        {
            NGUITools.SetActive(gameObjectIcon,false);
        }
        SetChild(normalSprite);
        SetChild(textureIcon);
    }

    /// <summary>
    /// The default false hides the widget; a null widget is ignored.
    /// </summary>
    private void SetChild(UIWidget ui,bool visable=false)
    {
        if (ui != null)
        {
            NGUITools.SetActive(ui.gameObject,visable);
        }
    }
}
