using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A day of the sign-in calendar and its drop group.
/// </summary>
public class SignInData
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "times")]
	public int Times;

	[Config(Name = "drop_group_id")]
	public int DropGroupId;

	/// <summary>
	/// What the day gives: the drop rows of its drop group.
	/// </summary>
	public List<DropMainData> GetRewardList()
	{
		return ConfigManager.inst.DB_DropMain.GetDropMainDataListByDropGroupId(DropGroupId);
	}
}
