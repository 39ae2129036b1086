using System.Collections;

/// <summary>
/// Fetches the manifest (versions, the CDN, proxy and push hosts) from the server and hands it to
/// NetApi, which builds every later URL from it.
/// </summary>
public class ManifestState : LoadBaseState
{
	private const string MANIFEST = "manifest";

	public override string Key
	{
		get
		{
			return "ManifestState";
		}
	}

	protected override SplashDataConfig.Phase CurrentPhase
	{
		get
		{
			return SplashDataConfig.Phase.Manifest;
		}
	}

	protected override void Prepare()
	{
		base.Prepare();
		Load();
	}

	private void Load()
	{
		batch.Add(MANIFEST, NetApi.inst.BuildApiUrl(MANIFEST), null, false, LoaderManager.TYPE_OTHER);
		LoaderManager.inst.Add(batch);
	}

	protected override void OnAllFileFinish(LoaderBatch batch)
	{
		base.OnAllFileFinish(batch);
		LoaderInfo info = batch.GetResultInfo(MANIFEST);
		if (IsFail || info == null || info.ResData == null)
		{
			return;
		}
		Hashtable manifest = Utils.Json2Object(Utils.ByteArray2String(info.ResData), true) as Hashtable;
		if (manifest == null)
		{
			NetWorkDetector.Instance.RetryTip(Retry);
			return;
		}
		NetApi.inst.Manifest = manifest;
		Finish();
	}

	protected override void Retry()
	{
		base.Retry();
		Load();
	}

	protected override void Finish()
	{
		base.Finish();
		RefreshProgress();
		Preloader.OnManifestFinish();
	}
}
