using UnityEngine;

/// <summary>
/// What the build ships: BUNDLE_CACHE_FOLDER holds the asset bundles packed into the app, read
/// before any is downloaded.
/// </summary>
public static class BuildConfig
{
	public static string BUNDLE_CACHE_FOLDER
	{
		get { return Application.streamingAssetsPath + "/bundles"; }
	}
}
