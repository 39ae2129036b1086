/*
 * Holds one event row read from its config columns; LocalName resolves the Name_LOC_ID key through
 * I2 localization on every read.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A time-limited event.
/// </summary>
public class ActivityMainInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "loc_name_id")]
	public string Name_LOC_ID;

	public string LocalName
	{
		get
		{
			return I2.Loc.ScriptLocalization.Get(Name_LOC_ID);
		}
	}
}
