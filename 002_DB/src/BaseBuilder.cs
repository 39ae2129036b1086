/*
 * Loads one image asset into a target GameObject through AssetManager. Build records the image
 * name, lets a subclass Prepare the target, and asks it for the asset path and type. It starts an
 * async load only when that path is non-empty. The result returns through OnResultHandler, which
 * hands it to the subclass ResultHandler and then reports IsSuccess to OnCompleteHandler. Release
 * unloads by the same path and resets every property.
 */
using System;

using UnityEngine;

using Object = UnityEngine.Object;


public class BaseBuilder : IBuilder
{
    #region Properties
    public GameObject Target
    {
        get;
        set;
    }

    protected string ImageName
    {
        get;
        set;
    }

    public bool needTempIcon
    {
        get;
        set;
    }

    public UIAtlas MissingAtlas
    {
        get;
        set;
    }

    public string MissingSpriteName
    {
        get;
        set;
    }

    public UnityEngine.Texture MissingTexture
    {
        get;
        set;
    }

    protected bool IsSuccess
    {
        get;
        set;
    }

    public void Build(string image)
    {
        ImageName = image;
        Prepare();
        string path = GetPath();
        if (!string.IsNullOrEmpty(path))
        {
            AssetManager.Instance.LoadAsync(path, OnResultHandler, GetResourceType());
        }
    }

    public Action<bool> OnCompleteHandler
    {
        get;
        set;
    }

    /// <summary>
    /// A result that arrives after Release has reset Target is dropped, so neither ResultHandler
    /// nor the callback runs. The sts flag is ignored; success comes from IsSuccess as
    /// ResultHandler sets it.
    /// </summary>
    void OnResultHandler(Object result, bool sts)
    {
        if (Target == null)
            return;

        ResultHandler(result);

        if (OnCompleteHandler != null){
            OnCompleteHandler(IsSuccess);
        }
    }

    protected virtual Type GetResourceType()
    {
        return typeof(Object);
    }

    protected virtual void Prepare()
    {

    }

    protected virtual string GetPath()
    {
        return string.Empty;
    }

    protected virtual void ResultHandler(Object result)
    {

    }

    #endregion

    #region Method

    /// <summary>
    /// When hiding or destroy me or my target
    /// </summary>
    public void Release()
    {
        string path = GetPath();
        if (!string.IsNullOrEmpty(path)){
            AssetManager.Instance.UnLoadAsset(
             GetPath(), this.GetType(), null);
        }

        Clear();
        
        Target = null;
        ImageName = null;
        MissingAtlas = null;
        MissingSpriteName = string.Empty;
        MissingTexture = null;
        OnCompleteHandler = null;
    }

    /// <summary>
    /// Clear this instance.
    /// </summary>
    protected virtual void Clear()
    {

    }

    #endregion


}
