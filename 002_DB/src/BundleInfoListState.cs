/*
 * Downloads the remote bundle version list, writes it to the local bundle cache and parses it into
 * the Preloader's remote version table. It then waits for VersionManager to initialize before
 * finishing. Prepare queues the download and starts a per-tick progress handler. OnAllFileFinish
 * passes the result to SaveFile, which calls RetryVersionManager. A failed version load shows a
 * retry prompt that subscribes and initializes again, while Retry rebuilds the batch and repeats
 * the download. Finish detaches the tick handler and tells the Preloader the list is done.
 */
using System;
using System.IO;
using UnityEngine;

public class BundleInfoListState : LoadBaseState
{
  public override string Key
  {
    get
    {
      return nameof (BundleInfoListState);
    }
  }

  protected override SplashDataConfig.Phase CurrentPhase
  {
    get
    {
      return SplashDataConfig.Phase.BunldeInfoVersion;
    }
  }

  protected override void Prepare()
  {
    base.Prepare();
    this.Load();
    Oscillator.Instance.updateEvent += new Action<double>(this.UpdateEventHandler);
  }

  private void UpdateEventHandler(double t)
  {
    // Closes only 2% of the gap each tick, much slower than the UI phase: moving from 0.2 toward
    // 0.4 gives 0.2 + 0.2 × 0.02 = 0.204.
    double num = (double) Mathf.Lerp(GameEngine.Instance.iTweenValue, SplashDataConfig.GetValue(this.CurrentPhase), 0.02f);
    GameEngine.Instance.iTweenValue = (float) num;
    this.RefreshProgress(GameEngine.Instance.iTweenValue);
  }

  private void Load()
  {
    // The batch key differs from the remote file name. SaveFile looks the result up by this key,
    // so the two strings must stay the same.
    this.batch.Add("BundleVersionList.json", NetApi.inst.BuildBundleUrl("VersionList.json"), (System.Collections.Hashtable) null, false, 3, false);
    LoaderManager.inst.Add(this.batch, false);
  }

  protected override void OnAllFileFinish(LoaderBatch batch)
  {
    base.OnAllFileFinish(batch);
    this.SaveFile("BundleVersionList.json", batch);
  }

  private void SaveFile(string key, LoaderBatch batch)
  {
    LoaderInfo resultInfo = batch.GetResultInfo(key);
    // A missing result or null data ends the step here. Nothing is written or parsed, and
    // VersionManager is not started, so the state does not finish.
    if (resultInfo == null || resultInfo.ResData == null)
      return;
    if (!Directory.Exists(AssetConfig.BundleCacheDir))
      Directory.CreateDirectory(AssetConfig.BundleCacheDir);
    this.WriteFile(NetApi.inst.BuildLocalBundlePath(resultInfo.Action), resultInfo.ResData);
    // Only the version list key continues to parsing and initialization. Any other key stops after
    // its file is written.
    if (!(key == "BundleVersionList.json"))
      return;
    string content = Utils.ByteArray2String(resultInfo.ResData);
    object obj = Utils.Json2Object(content, true);
    // A null parse keeps the previous table. A non-null result that is not a Hashtable becomes
    // null through the as-cast.
    if (obj != null)
      this.Preloader._remoteBundleVerHt = obj as System.Collections.Hashtable;
    this.RetryVersionManager();
  }

  private void OnVersionLoadFinished(bool success)
  {
    // Unsubscribing on every callback means each retry's new subscription leaves only one handler
    // attached.
    VersionManager.Instance.onVersionLoadFinished -= new Action<bool>(this.OnVersionLoadFinished);
    if (success)
    {
      // A success that arrives while IsFail is set does not finish the state.
      if (this.IsFail)
        return;
      this.Finish();
    }
    else
      NetWorkDetector.Instance.RetryTip((Action) (() => this.RetryVersionManager()));
  }

  private void RetryVersionManager()
  {
    // Without a successful write, no handler is attached and VersionManager is not initialized.
    if (!this.WriteFileSuccess)
      return;
    VersionManager.Instance.onVersionLoadFinished += new Action<bool>(this.OnVersionLoadFinished);
    VersionManager.Instance.Init();
  }

  protected override void Retry()
  {
    // The batch is reset before loading again, so the retry adds its single entry to an empty
    // batch.
    this.ResetBatch();
    this.Load();
  }

  protected override void Finish()
  {
    base.Finish();
    Oscillator.Instance.updateEvent -= new Action<double>(this.UpdateEventHandler);
    this.Preloader.OnBundleVerListFinish();
  }
}
