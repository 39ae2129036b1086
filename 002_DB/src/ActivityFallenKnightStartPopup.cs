using System.Collections;
using UI;

/// <summary>
/// Asks an alliance officer to confirm starting the fallen knight invasion at the chosen
/// difficulty, and starts it.
/// </summary>
public class ActivityFallenKnightStartPopup : Popup
{
	public class Parameter : Popup.PopupParameter
	{
		public int difficluty;
	}

	public UILabel m_DifficultyLabel;

	private int m_Difficulty;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		Parameter parameter = orgParam as Parameter;
		m_Difficulty = parameter.difficluty;
		m_DifficultyLabel.text = m_Difficulty.ToString();
	}

	/// <summary>
	/// The invasion's start comes back as the knight pushes; the popup closes on success.
	/// </summary>
	public void OnConfirmPressed()
	{
		Hashtable postData = new Hashtable();
		postData["alliance_id"] = PlayerData.inst.allianceId;
		postData["difficulty"] = m_Difficulty;
		MessageHub.inst.GetPortByAction(PortType.ACTIVITY_START_KNIGHT_ATTACK).SendRequest(postData, (bool ret, object data) =>
		{
			if (ret)
			{
				OnClosePressed();
			}
		}, true);
	}

	public void OnClosePressed()
	{
		UIManager.inst.ClosePopup(ID);
	}
}
