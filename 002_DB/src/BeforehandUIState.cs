/*
 * Runs a loading phase that loads three basic bundles, sets two global localization sources and
 * waits for a list of dialog prefabs to finish preloading. When that list is empty it finishes the
 * state and notifies the Preloader. While the state is active, a per-tick handler moves the shared
 * progress value toward this phase's target. Prepare subscribes both handlers.
 * OnAssetPreloadFinish removes finished names and calls LoadCity once none remain, and Finish
 * detaches the tick handler and refreshes the progress display.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BeforehandUIState : LoadBaseState
{
  /// <summary>
  /// Doubles as the set of preloads still pending: each finish callback removes its name, and the
  /// state advances only when the list is empty.
  /// </summary>
  private List<string> preloadAssets = new List<string>() { "Prefab/UI/Dialogs/BuildingConstruction", "Prefab/UI/Dialogs/Construction/ConstructionSelectDlg", "Prefab/UI/Dialogs/Barracks/TrainTroopDlg", "Prefab/UI/Dialogs/QuestDlg" };

  public override string Key
  {
    get
    {
      return "BeforehandUIState";
    }
  }

  protected override SplashDataConfig.Phase CurrentPhase
  {
    get
    {
      return SplashDataConfig.Phase.LoadPreUI;
    }
  }

  protected override void Prepare()
  {
    base.Prepare();
    Oscillator.Instance.updateEvent += new Action<double>(this.UpdateEventHandler);
    BundleManager.Instance.LoadBasicBundle("static+basic_common");
    BundleManager.Instance.LoadBasicBundle("static+basic_gui2");
    BundleManager.Instance.LoadBasicBundle("static+scene_ui");
    LocalizationManager.GlobalSources = new string[2]{ "I2Languages", "I2Loading" };
    LocalizationManager.UpdateSources();
    // An empty list skips preloading entirely and finishes at once, with no finish handler
    // attached.
    if (this.preloadAssets.Count == 0)
    {
      this.LoadCity();
    }
    else
    {
      this.preloadAssets.ForEach((Action<string>) (p => AssetPreloadManager.Instance.PreloadAsset(p)));
      AssetPreloadManager.Instance.onAssetPreloadFinished += new Action<string, object>(this.OnAssetPreloadFinish);
    }
  }

  private void OnAssetPreloadFinish(string name, object obj)
  {
    this.preloadAssets.Remove(name);
    // A name that is not in the list leaves the count unchanged, so finishes from other preloads
    // are ignored here.
    if (this.preloadAssets.Count != 0)
      return;
    AssetPreloadManager.Instance.onAssetPreloadFinished -= new Action<string, object>(this.OnAssetPreloadFinish);
    this.LoadCity();
  }

  private void LoadCity()
  {
    // Finish runs first, so the tick handler is detached before the Preloader is told that UI
    // loading is done.
    this.Finish();
    this.Preloader.OnLoadUIFinish();
  }

  private void UpdateEventHandler(double t)
  {
    // Closes 10% of the remaining gap each tick: moving from 0.5 toward a target of 0.8 gives 0.5
    // + 0.3 × 0.1 = 0.53.
    double num = (double) Mathf.Lerp(GameEngine.Instance.iTweenValue, SplashDataConfig.GetValue(this.CurrentPhase), 0.1f);
    GameEngine.Instance.iTweenValue = (float) num;
    this.RefreshProgress(GameEngine.Instance.iTweenValue);
  }

  protected override void Finish()
  {
    base.Finish();
    Oscillator.Instance.updateEvent -= new Action<double>(this.UpdateEventHandler);
    this.RefreshProgress();
  }
}
