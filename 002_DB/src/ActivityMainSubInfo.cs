/*
 * Holds one round row read from its config columns, including the int ActivityMainID column;
 * LocName resolves Name_LOC_ID through I2 localization each time it is read.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One round of a time-limited event.
/// </summary>
public class ActivityMainSubInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "activity_main_id")]
	public int ActivityMainID;

	[Config(Name = "loc_name_id")]
	public string Name_LOC_ID;

	public string LocName
	{
		get
		{
			return I2.Loc.ScriptLocalization.Get(Name_LOC_ID);
		}
	}
}
