using UnityEngine;

/// <summary>
/// Where downloaded files live on the device: localPath for files the game writes for itself,
/// BundleCacheDir for the asset bundles it downloads ("md5=name.assetbundle" files).
/// USE_COMPRESS tells whether the server sends bundles LZMA-compressed.
/// </summary>
public static class AssetConfig
{
	public const bool USE_COMPRESS = false;

	public static string localPath
	{
		get { return Application.persistentDataPath; }
	}

	public static string BundleCacheDir
	{
		get { return Application.persistentDataPath + "/bundles"; }
	}
}
