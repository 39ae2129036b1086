/// <summary>
/// The three score targets of an event round and the item each one gives (internal item id and
/// count), lowest target first.
/// </summary>
public class ActivityRewardInfo
{
	public int RequireScore_1;
	public int RequireScore_2;
	public int RequireScore_3;

	public int ItemRewardID_1;
	public int ItemRewardValue_1;
	public int ItemRewardID_2;
	public int ItemRewardValue_2;
	public int ItemRewardID_3;
	public int ItemRewardValue_3;
}
