using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A sound or music track by name, with the asset path it loads from.
/// </summary>
public class AudioData
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "path")]
	public string fullname;
}
