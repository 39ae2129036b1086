using System.Collections.Generic;
using I2.Loc;
using UI;

/// <summary>
/// The popup of a system notice (SystemMessage.Display, for a notice that is no reward-activity or
/// version mail): the notice's text and, when it carries an attachment, the rewards in it, one
/// line each, with the claim button (Mail:gainAttachment). A claimed attachment (status 2) keeps
/// the button off.
/// </summary>
public class SystemMailPopup : BaseReportPopup
{
	public UILabel content;
	public UILabel rewards;
	public UIButton claimBtn;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		SystemMessage message = maildata as SystemMessage;
		content.text = message.GetBodyString();
		rewards.text = RewardLines(message.reward);
		claimBtn.gameObject.SetActive(message.reward != null);
		claimBtn.isEnabled = maildata.attachment_status != 2;
	}

	private string RewardLines(SystemMessage.Reward reward)
	{
		List<string> lines = new List<string>();
		if (reward == null)
			return string.Empty;
		if (reward.resources != null)
		{
			foreach (SystemMessage.ResourceReward resource in reward.resources)
			{
				lines.Add(ScriptLocalization.Get("id_" + resource.resourceName, false) + " x" + resource.amount);
			}
		}
		if (reward.items != null)
		{
			foreach (SystemMessage.ItemReward item in reward.items)
			{
				lines.Add(ConfigManager.inst.DB_Items.GetItem(item.internalID).LocName + " x" + item.amount);
			}
		}
		if (reward.goldReward != null)
		{
			lines.Add(ScriptLocalization.Get("id_gold", false) + " x" + reward.goldReward.amount);
		}
		return string.Join("\n", lines.ToArray());
	}

	/// <summary>
	/// A failed claim turns the button back on.
	/// </summary>
	public void OnClaimPressed()
	{
		claimBtn.isEnabled = false;
		PlayerData.inst.mail.API.GainAttachment((int)maildata.category, maildata.mailID, (ok, result) =>
		{
			if (ok)
			{
				maildata.attachment_status = 2;
				PlayerData.inst.mail.MailGainAttachChanged(maildata);
			}
			else
			{
				claimBtn.isEnabled = true;
			}
		});
	}
}
