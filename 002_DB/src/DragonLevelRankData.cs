using DB;

/// <summary>
/// Dragon-level entry: a player record plus the dragon's level and current experience.
/// </summary>
public class DragonLevelRankData : PlayerRankData
{
	public DragonLevelRankData ()
	{
	}

	/// <summary>
	/// Gets or sets the dragon level.
	/// </summary>
	/// <value>The dragon level.</value>
	public int DragonLevel{
		get;
		set;
	}

	/// <summary>
	/// Gets or sets the dragon exp.当下的经验值
	/// </summary>
	/// <value>The dragon exp.</value>
	public long DragonExp{
		get;
		set;
	}

	/// <summary>
	/// Ranked dragon entries use the owner's portrait, resolved the same way as for plain player
	/// entries.
	/// </summary>
	public override string Image {
		get {
			return UserData.GetPortraitIconPath (Portrait);
		}
	}
}
