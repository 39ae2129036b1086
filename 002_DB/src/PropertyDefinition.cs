using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A benefit (property) that buildings, research, items and equipment raise: its name, icon and how its values show.
/// </summary>
public class PropertyDefinition
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "loc_name_id")]
	public string Name_LOC_ID;

	[Config(Name = "format")]
	public FormatType Format;

	[Config(Name = "image")]
	public string Image;

	[Config(Name = "priority")]
	public int Priority;

	public enum FormatType
	{
		Integer,
		Percent,
		Seconds,
		Boolean
	}

	private const string IMAGE_FOLDER_PATH = "Texture/Benefits";

	public int InternalID
	{
		get
		{
			return internalId;
		}
	}

	public string Name
	{
		get
		{
			return I2.Loc.ScriptLocalization.Get(Name_LOC_ID);
		}
	}

	public string ImagePath
	{
		get
		{
			return IMAGE_FOLDER_PATH + "/" + Image;
		}
	}

	/// <summary>
	/// A value as the property shows it, signed ("+5%", "-30s"); includeId puts the property's
	/// name in front, includeSpace a space after the sign.
	/// </summary>
	public string ConvertToDisplayString(double value, bool includeId = false, bool includeSpace = false)
	{
		string text = (value < 0 ? "-" : "+") + (includeSpace ? " " : string.Empty) + FormatValue(System.Math.Abs(value));
		return includeId ? Name + " " + text : text;
	}

	/// <summary>
	/// As ConvertToDisplayString without the sign, but a minus for a value that is not positive.
	/// </summary>
	public string ConvertToDisplayStringWithoutPreString(double value, bool includeId = false, bool includeSpace = false, bool positive = true)
	{
		string text = (positive ? string.Empty : "-") + FormatValue(System.Math.Abs(value));
		return includeId ? Name + (includeSpace ? " " : string.Empty) + text : text;
	}

	private string FormatValue(double value)
	{
		switch (Format)
		{
			case FormatType.Percent:
				return (value * 100).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "%";
			case FormatType.Seconds:
				return value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "s";
			case FormatType.Boolean:
				return value != 0 ? "1" : "0";
			default:
				return ((long)System.Math.Round(value)).ToString("N0", System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
