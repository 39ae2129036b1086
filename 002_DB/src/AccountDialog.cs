using UI;

/// <summary>
/// The account view of the settings (SettingDlg.OnViewAccountHandler): the player's name and id and
/// the SDK account the game signs in as. A guest account binds to a lasting one in the SDK's user
/// center (AccountManager.ShowBindPop); the help button opens the SDK's help desk.
/// </summary>
public class AccountDialog : Dialog
{
	public UILabel playerName;
	public UILabel playerId;
	public UILabel accountId;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		playerName.text = PlayerData.inst.userData.userName;
		playerId.text = PlayerData.inst.userData.uid.ToString();
		accountId.text = AccountManager.Instance.AccountId;
	}

	public void OnBindPressed()
	{
		AccountManager.Instance.ShowBindPop();
	}

	public void OnHelpPressed()
	{
		AccountManager.Instance.ShowFASQs();
	}
}
