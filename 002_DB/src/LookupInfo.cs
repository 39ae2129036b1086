/*
 * Describes a lookup entry with an id, a category from the Type enum, a localized name and an
 * image name, all fixed at construction. TryParseLookupType maps the lowercase category names from
 * config text to enum values.
 */
using System;

public class LookupInfo
{
	public enum Type
	{        
		Invalid     = -1,
		None        = 0,
		Resource    = 1,
		UnitClass   = 2,
		BuildingClass = 3,
		Property    = 4
	};

	public const string RESOURCE_FOOD = "food";
	public const string RESOURCE_WOOD = "wood";
	public const string RESOURCE_ORE = "ore";
	public const string RESOURCE_SILVER = "silver";
	public const string HERO_XP = "xp";
	public const string PLAYER_CURRENCY = "currency";

	private int _internalID;
	private string _ID;
	private string _name;
	private string _image;
	private Type _type;

	public LookupInfo(int internalID, string ID, Type type, string locID, string image = null)
	{
		_internalID = internalID;
		_ID = ID;
		_type = type;
		// The name is resolved once from locID plus "_name", and a null or empty locID leaves it
		// empty. A missing image falls back to "icon_missing".
		_name = locID == null || locID.Length == 0? string.Empty : I2.Loc.ScriptLocalization.Get(locID + "_name");
		_image = image == null || image.Length == 0? "icon_missing" : image;
	}

	public int InternalID { get { return _internalID; } }
	public string ID { get { return _ID; } }
	public Type type { get { return _type; } }
	public string Name { get { return _name; } }
	public string Image { get { return _image; } }

	/// <summary>
	/// Matching is exact and case-sensitive, so "Resource" or any unlisted name returns Invalid, as
	/// do null and empty input.
	/// </summary>
	public static Type TryParseLookupType(string type)
	{
		if (type == null || type.Length <= 0)
			return Type.Invalid;

		switch (type)
		{        
			case "none":
				return Type.None;
			case "resource":
				return Type.Resource;
			case "unit_class":
				return Type.UnitClass;
			case "building_class":
				return Type.BuildingClass;
			case "property":
				return Type.Property;
		}
        
        return Type.Invalid;
	}
}
