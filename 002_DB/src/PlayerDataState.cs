/// <summary>
/// Loads the player's state from the server; the answer's data goes into DBManager on its way to
/// this step, so the tables are filled when its payload (who the player is, the city ids) goes to
/// PlayerData.InitData.
/// </summary>
public class PlayerDataState : LoadBaseState
{
	private const string LOAD_USER_DATA = "Player:loadUserData";

	public override string Key
	{
		get
		{
			return "PlayerDataState";
		}
	}

	protected override SplashDataConfig.Phase CurrentPhase
	{
		get
		{
			return SplashDataConfig.Phase.PlayerData;
		}
	}

	protected override void Prepare()
	{
		base.Prepare();
		Load();
	}

	private void Load()
	{
		MessageHub.inst.GetPortByAction(LOAD_USER_DATA).SendRequest(null, OnLoaded, false);
	}

	private void OnLoaded(bool ret, object payload)
	{
		if (!ret)
		{
			NetWorkDetector.Instance.RetryTip(Retry);
			return;
		}
		PlayerData.inst.InitData(payload as System.Collections.Hashtable);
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
		Preloader.OnPlayerDataFinish();
	}
}
