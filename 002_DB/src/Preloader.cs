using System.Collections;
using UI;

/// <summary>
/// Runs the loading sequence from the logo to the city, one step at a time: the manifest, the bundle
/// version list, the config files, sign-in, the player's data and the first dialogs; then the game
/// starts.
/// </summary>
public class Preloader
{
	private static Preloader _inst;

	public static Preloader inst
	{
		get
		{
			if (_inst == null)
			{
				_inst = new Preloader();
			}
			return _inst;
		}
	}

	/// <summary>
	/// The server's bundle version list, as BundleInfoListState read it.
	/// </summary>
	public Hashtable _remoteBundleVerHt;

	public void Init()
	{
		SplashDataConfig.CurrentLoadStep = 0;
		Enter(new ManifestState());
	}

	public void OnManifestFinish()
	{
		Enter(new BundleInfoListState());
	}

	public void OnBundleVerListFinish()
	{
		Enter(new ConfigFilesState());
	}

	public void OnConfigFilesFinish()
	{
		Enter(new LoginState());
	}

	public void OnLoginFinish()
	{
		Enter(new PlayerDataState());
	}

	public void OnPlayerDataFinish()
	{
		Enter(new BeforehandUIState());
	}

	public void OnLoadUIFinish()
	{
		GameEngine.Instance.StartGame();
	}

	public void RefreshProgress(float value)
	{
		if (UIManager.inst != null && UIManager.inst.splashScreen != null)
		{
			UIManager.inst.splashScreen.SetProgress(value);
		}
	}

	private void Enter(LoadBaseState state)
	{
		D.warn("[Preloader] " + state.Key);
		state.Enter(this);
	}
}
