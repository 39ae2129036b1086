/*
 * Starts asynchronous loads through AssetManager and reports each successful one to
 * onAssetPreloadFinished with the requested name; a failed load produces no callback.
 */
using UnityEngine;
using System;

public class AssetPreloadManager
{
    #region singleton
    private static AssetPreloadManager _instance;

    public static AssetPreloadManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AssetPreloadManager();
            }
            return _instance;
        }
    }
    #endregion

    /// <summary>
    /// Gets the name passed to PreloadAsset and the first argument of the LoadAsync callback.
    /// </summary>
    public Action<string, object> onAssetPreloadFinished;
		
    public void PreloadAsset(string name)
    {
        AssetManager.Instance.LoadAsync(name, (p, result) =>
        {
            if(result)
            {
					onAssetPreloadFinished(name,p);
            }
				
        },null);
    }
 
}
