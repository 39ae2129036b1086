using System.Collections;

/// <summary>
/// One row of a leaderboard: a player or an alliance with its rank and score. The row's type
/// follows the server entry (see Parse).
/// </summary>
public class RankData
{
	public RankData()
	{
	}

	/// <summary>
	/// The name as the server sent it; mail goes to this name.
	/// </summary>
	public string OrginName
	{
		get;
		set;
	}

	/// <summary>
	/// The shown name: the alliance tag in brackets before the name when the row has a tag, for
	/// example "(ABC)Bob"; setting it sets OrginName.
	/// </summary>
	public string Name
	{
		get
		{
			if (string.IsNullOrEmpty(Tag))
				return OrginName;
			return "(" + Tag + ")" + OrginName;
		}
		set
		{
			OrginName = value;
		}
	}

	public string UID
	{
		get;
		set;
	}

	public int Rank
	{
		get;
		set;
	}

	public long Score
	{
		get;
		set;
	}

	/// <summary>
	/// The alliance tag; null when the row has no alliance.
	/// </summary>
	public string Tag
	{
		get;
		set;
	}

	/// <summary>
	/// The alliance symbol code (see AllianceSymbol.SetSymbols).
	/// </summary>
	public int Symbol
	{
		get;
		set;
	}

	/// <summary>
	/// The row's icon path; player rows give the portrait, alliance rows have none (they show the
	/// symbol).
	/// </summary>
	public virtual string Image
	{
		get
		{
			return null;
		}
	}

	/// <summary>
	/// Builds a row from a server entry: an entry with "alliance_id" is an alliance ("lang",
	/// "member"), one with "dragon_level" a dragon row ("dragon_exp" optional), any other a player
	/// ("portrait", "power" optional). "name", "uid", "tag" with "symbol_code" are read when
	/// present; "score" and "rank" must be there.
	/// </summary>
	public static RankData Parse(Hashtable source)
	{
		RankData data;
		if (source.ContainsKey("alliance_id"))
		{
			AllianceRankData alliance = new AllianceRankData();
			alliance.AllianceId = int.Parse(source["alliance_id"].ToString());
			if (source["lang"] != null)
				alliance.Lang = source["lang"].ToString();
			if (source["member"] != null)
				alliance.Member = int.Parse(source["member"].ToString());
			data = alliance;
		}
		else
		{
			PlayerRankData player;
			if (source.ContainsKey("dragon_level"))
			{
				DragonLevelRankData dragon = new DragonLevelRankData();
				dragon.DragonLevel = int.Parse(source["dragon_level"].ToString());
				if (source["dragon_exp"] != null)
					dragon.DragonExp = long.Parse(source["dragon_exp"].ToString());
				player = dragon;
			}
			else
			{
				player = new PlayerRankData();
			}
			if (source["portrait"] != null)
				player.Portrait = int.Parse(source["portrait"].ToString());
			if (source["power"] != null)
				player.Power = long.Parse(source["power"].ToString());
			data = player;
		}

		if (source["name"] != null)
			data.Name = source["name"].ToString();
		data.Score = long.Parse(source["score"].ToString());
		data.Rank = int.Parse(source["rank"].ToString());
		if (source["uid"] != null)
			data.UID = source["uid"].ToString();
		if (source["tag"] != null)
		{
			data.Tag = source["tag"].ToString();
			data.Symbol = int.Parse(source["symbol_code"].ToString());
		}
		return data;
	}
}
