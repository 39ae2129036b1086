/*
 * Runs the login phase of loading in two asynchronous steps: the account manager's login, then a
 * Player:login request that sends the account id, session key and device id. If either step fails,
 * a retry tip is shown, and its Retry starts again from the account login. On success the token
 * and uid are stored before Finish.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Signs in: the SDK's account session first, then the game server's sign-in with that session, which
/// answers with the token that every later request carries.
/// </summary>
public class LoginState : LoadBaseState
{
	private const string LOGIN = "Player:login";

	public override string Key
	{
		get
		{
			return "LoginState";
		}
	}

	protected override SplashDataConfig.Phase CurrentPhase
	{
		get
		{
			return SplashDataConfig.Phase.Login;
		}
	}

	protected override void Prepare()
	{
		base.Prepare();
		AccountManager.Instance.Login(OnAccountLogin);
	}

	private void OnAccountLogin(bool success)
	{
		if (!success)
		{
			NetWorkDetector.Instance.RetryTip(Retry);
			return;
		}
		Hashtable postData = new Hashtable();
		postData["fpid"] = AccountManager.Instance.AccountId;
		postData["session_key"] = AccountManager.Instance.SessionKey;
		postData["device_id"] = SystemInfo.deviceUniqueIdentifier;
		MessageHub.inst.GetPortByAction(LOGIN).SendRequest(postData, OnServerLogin, false);
	}

	private void OnServerLogin(bool ret, object payload)
	{
		Hashtable account = payload as Hashtable;
		// A missing token counts as failure, so Finish never runs without one.
		if (!ret || account == null || account["token"] == null)
		{
			NetWorkDetector.Instance.RetryTip(Retry);
			return;
		}
		// The token is set before Finish, so the requests of later phases can carry it.
		NetApi.inst.Token = account["token"].ToString();
		PlayerData.inst.hostPlayer.SetUid(long.Parse(account["uid"].ToString()));
		Finish();
	}

	protected override void Retry()
	{
		base.Retry();
		AccountManager.Instance.Login(OnAccountLogin);
	}

	protected override void Finish()
	{
		base.Finish();
		RefreshProgress();
		Preloader.OnLoginFinish();
	}
}
