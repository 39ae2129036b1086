/*
 * Player leaderboard row that adds a portrait id and power; Image resolves the portrait's icon
 * path.
 */
using DB;

public class PlayerRankData : RankData
{
	public PlayerRankData ()
	{
	}
	public int Portrait {
		get;
		set;
	}
	/// <summary>
	/// player的power
	/// </summary>
	public long Power{
		get;
		set;
	}
	public override string Image {
		get {
			return UserData.GetPortraitIconPath (Portrait);
		}
	}
}
