using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A local notification's text, by id.
/// </summary>
public class NotificationStaticInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "type")]
	public int type;

	[Config(Name = "loc_id")]
	public string Message_LOC_ID;

	public string LocalMessage
	{
		get
		{
			return I2.Loc.ScriptLocalization.Get(Message_LOC_ID);
		}
	}

	/// <summary>
	/// The message with its numbered parameters ("1", "2"…) filled in.
	/// </summary>
	public string GetLocalMessage(Dictionary<string, string> paras)
	{
		return I2.Loc.ScriptLocalization.GetWithPara(Message_LOC_ID, paras);
	}
}
