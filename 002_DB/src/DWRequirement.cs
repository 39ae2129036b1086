/*
 * Keeps a table from requirement kind to a required amount. The table is either handed in through
 * the constructor or built up one entry at a time with AddRequire.
 */
using UnityEngine;
using System.Collections.Generic;

public class DWRequirement
{
	public enum RequirementType
	{
		NONE = 0,
		FOOD = 1,
		WOOD = 2,
		SILVER = 3,
		ORE = 4,
		BUILDING = 5,
		ITEM = 6,
		QUEUE = 7,
		LIMIT = 8,
		GOLD = 9,
	}

	Dictionary<RequirementType, int> requires = new Dictionary<RequirementType, int>();

	public DWRequirement(Dictionary<RequirementType, int> requires = null)
	{
		if (requires != null)
		{
			// The caller's dictionary is used by reference, so later changes on either side are
			// shared.
			this.requires = requires;
		}
	}

	public void AddRequire(RequirementType type, int amount)
	{
		// Dictionary.Add throws if the type is already present, so each kind can be added only
		// once.
		requires.Add(type, amount);
	}

	public Dictionary<RequirementType, int> Requirements
	{
		get
		{
			return requires;
		}
	}
}
