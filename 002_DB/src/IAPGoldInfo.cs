using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A gold pack in the store: the product id, its gold and extra gold; type 1 sells once, 2 daily.
/// </summary>
public class IAPGoldInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string id;

	[Config(Name = "gold")]
	public int gold;

	[Config(Name = "ex_gold")]
	public int ex_gold;

	[Config(Name = "tag")]
	public string tag;

	[Config(Name = "type")]
	public int type;

	[Config(Name = "icon")]
	public string icon;

	[Config(Name = "priority")]
	public int priority;

	public string IconPath
	{
		get
		{
			return "Texture/IAP/" + icon;
		}
	}

	/// <summary>
	/// True when the pack gives extra gold on top.
	/// </summary>
	public bool IsOverbalance
	{
		get
		{
			return ex_gold > 0;
		}
	}
}
