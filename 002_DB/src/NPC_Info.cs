using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A non-player lord (the fallen knight…) with the user id its marches and cities carry.
/// </summary>
public class NPC_Info
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "uid")]
	public long uid;

	[Config(Name = "loc_name_id")]
	public string name;

	/// <summary>
	/// The lord's portrait texture, one of the players' numbered portraits.
	/// </summary>
	[Config(Name = "icon")]
	public string icon;

	/// <summary>
	/// For an event unit, the number of members it shows.
	/// </summary>
	[Config(Name = "para_1")]
	public int para_1;

	[Config(Name = "para_2")]
	public string para_2;

	public string LOC_Name
	{
		get
		{
			return I2.Loc.ScriptLocalization.Get(name);
		}
	}

	/// <summary>
	/// The portrait's number, taken from the end of its name: 12 for ".../player_portrait_icon_12";
	/// 0 when the name ends in no number.
	/// </summary>
	public int iconIndex
	{
		get
		{
			string path = icon ?? string.Empty;
			int start = path.Length;
			while (start > 0 && char.IsDigit(path[start - 1]))
			{
				start--;
			}
			int index = 0;
			int.TryParse(path.Substring(start), out index);
			return index;
		}
	}

	/// <summary>
	/// The portrait's file under Texture/Hero/Portrait_Icon/.
	/// </summary>
	public string iconPath
	{
		get
		{
			return "player_portrait_icon_" + iconIndex;
		}
	}
}
