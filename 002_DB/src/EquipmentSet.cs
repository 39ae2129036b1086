using System.Collections.Generic;

/// <summary>
/// An equipment set: how many pieces make it and the effects it gives, already localized.
/// </summary>
public class EquipmentSet
{
	public int InternalID;

	public string ID;

	public string Name;

	public string Description;

	public int ItemCount;

	public List<Effect> Effects = new List<Effect>();
}
