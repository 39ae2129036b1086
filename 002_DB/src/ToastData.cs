using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A toast message by id ("toast_alliance_join"…): its icon and the localization keys of its title
/// and text; the text may hold {key} placeholders.
/// </summary>
public class ToastData
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "icon")]
	public string icon;

	[Config(Name = "title")]
	public string title;

	[Config(Name = "content")]
	public string content;
}
