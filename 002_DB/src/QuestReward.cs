/// <summary>
/// One reward of a quest: an amount of what its key names. The base class is a resource ("food",
/// "wood", "ore", "silver"), shown with the resource's sprite "<key>_icon" and named by the term
/// "id_<key>"; items, experience and the alliance's fund, experience and honour are the subclasses,
/// which show a texture.
/// </summary>
public class QuestReward
{
	public const string FOOD = "food";
	public const string WOOD = "wood";
	public const string ORE = "ore";
	public const string SILVER = "silver";

	protected const string TEXTURE_FOLDER = "Texture/ItemIcons/";

	private string _key;
	private long _value;

	public QuestReward(string key, long value)
	{
		_key = key;
		_value = value;
	}

	public string Key
	{
		get { return _key; }
	}

	public long GetValue()
	{
		return _value;
	}

	/// <summary>
	/// The amount with thousands separators, e.g. 12500 gives "12,500".
	/// </summary>
	public string GetValueText()
	{
		return Utils.FormatThousands(_value.ToString());
	}

	public virtual string GetRewardIconName()
	{
		return _key + "_icon";
	}

	public virtual string GetRewardTypeName()
	{
		return "id_" + _key;
	}
}
