using UnityEngine;

public class GameConfigInfo : IGameData
{
	private int _internalID;
	private string _id;
	private string _value;
	public GameConfigInfo(int internalID, string id, string value)
	{
		_internalID = internalID;
		_id = id;
		_value = value;
	}
	
	public GameConfigInfo()
	{
	}
	
	public int InternalID
	{
		get
		{
			return _internalID;
		}
	}
	
	public string ID
	{
		get
		{
			return _id;
		}
	}
	
	/// <summary>
	/// Parsed on every access with the invariant culture; throws when the stored text is not numeric.
	/// </summary>
	public double Value
	{
		get
		{
			return double.Parse(_value, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
	
	public string ValueString
	{
		get
		{
			return _value;
		}
	}
	
	public int ValueInt
	{
		get
		{
			// Parsed on every access; throws for decimals such as "1.5" or for text outside the
			// int range.
			return int.Parse(_value);
		}
	}
	
	public string Name
	{
		get
		{
			return "Configuration setting";
		}
	}
}
