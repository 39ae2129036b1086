/// <summary>
/// One row of the empire quest table ("quests"): the quest's text keys, made from its id, and the
/// row of the quest_link_hud table that its "go" button follows (0 for none).
/// </summary>
public class QuestInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "link_hud_id")]
	public int LinkHudId;

	public string Loc_Name
	{
		get { return ID + "_name"; }
	}

	public string Loc_Desc
	{
		get { return ID + "_description"; }
	}
}
