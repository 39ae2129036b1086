/*
 * Holds the state of one pending asset load: name, type, bundle name, completion callback, loading
 * flag, Unity AssetBundleRequest and a reference count.
 */
using System;
using UnityEngine;
using Object=UnityEngine.Object;
using Debug=D;

public class LoadingAsset
{
    public string name;
    public Action<Object, bool> callback;
    public string bundlename;
    public Type type;
    internal bool isLoading;
    public AssetBundleRequest abr;

    public LoadingAsset(string name, Type type, string bundlename, Action<Object, bool> callback)
    {
        this.name = name;
        this.type = type;

        this.bundlename = bundlename;
        this.callback = callback;
    }

    /// <summary>
    /// Starts at zero and the constructor leaves it alone.
    /// </summary>
    private int refCount = 0;
    public int RefCount
    {
        get
        {
            return refCount;
        }
        set
        {
            refCount = value;
            // Only an exact zero clears name; setting 2 then 1 keeps it, while setting 1 then 0
            // nulls it and leaves every other field unchanged.
            if (refCount == 0)
                name = null;
        }
    }

}
