using System;
using Funplus;

/// <summary>
/// The player's account on the SDK: installs the SDK and opens the account session at sign-in, and
/// hands on the account's help-desk and user-center calls.
/// </summary>
public class AccountManager
{
	private const string GAME_ID = "city";

	private static AccountManager _instance;

	public static AccountManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new AccountManager();
			}
			return _instance;
		}
	}

	private FunplusSDKAgent _sdkAgent = new FunplusSDKAgent();
	private FunplusAccountAgent _accountAgent = new FunplusAccountAgent();

	private string _changedAccountId;

	/// <summary>
	/// The SDK's id of the signed-in account, or the one that ChangeAccount chose.
	/// </summary>
	public string AccountId
	{
		get { return string.IsNullOrEmpty(_changedAccountId) ? _accountAgent.FunplusID : _changedAccountId; }
	}

	/// <summary>
	/// AccountId answers this id from now on, so the next sign-in to the server (the debug menu
	/// restarts the game after) is as this account; an empty id goes back to the SDK's account.
	/// </summary>
	public void ChangeAccount(string accountId)
	{
		_changedAccountId = accountId;
	}

	public string IxnelixID
	{
		get { return _accountAgent.FunplusID; }
	}

	public string SessionKey
	{
		get { return _accountAgent.SessionKey; }
	}

	/// <summary>
	/// Installs the SDK, then starts its payment service (the gold store's products) and opens the account
	/// session; onFinish hears whether the player is signed in.
	/// </summary>
	public void Login(Action<bool> onFinish)
	{
		_accountAgent.OnInitCompleteCallBack = onFinish;
		_sdkAgent.OnInstallSuccessHandler = () =>
		{
			PaymentManager.Instance.Initialize();
			FunplusAccount.Instance.SetDelegate(_accountAgent).OpenSession();
		};
		FunplusSdk.Instance.SetDelegate(_sdkAgent).Install(GAME_ID);
	}

	public void LogoutNow()
	{
		FunplusAccount.Instance.Logout();
	}

	public void ShowFASQs()
	{
		FunplusHelpshift.Instance.ShowFAQs();
	}

	/// <summary>
	/// A guest (express) account is offered the user center, where it binds to a lasting one.
	/// </summary>
	public void ShowBindPop()
	{
		if (_accountAgent.AccountType == FunplusAccountType.FPAccountTypeExpress)
		{
			FunplusAccount.Instance.ShowUserCenter();
		}
	}
}
