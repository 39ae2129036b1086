using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A monster on the kingdom map: its kind ("cyclops", "goblin"…), level, name and picture.
/// </summary>
public class WorldEncounterData
{
	public long internalId;

	[Config(Name = "id")]
	public string id;

	[Config(Name = "type")]
	public string type;

	[Config(Name = "level")]
	public string level;

	[Config(Name = "loc_name_id")]
	public string Name;

	[Config(Name = "image")]
	public string MonsterImage;
}
