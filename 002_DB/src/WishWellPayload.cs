/*
 * Process-wide wish well state filled from server replies: the free gem count, gold and total wish
 * counts per resource, a reset time and the result of the latest wish. Instance creates the object
 * on first use, and Dispose drops it so the next access starts from zeros. Decode overwrites the
 * fields from a Hashtable, derives freeWishes and raises onWishWellDataUpdated. The getters map a
 * resource name to its counters.
 */
using System;
using System.Collections;

public class WishWellPayload
{
	public int gems;
	/// <summary>
	/// g_ fields count gold-paid wishes and t_ fields count all wishes, per resource.
	/// </summary>
	public int g_food;
	public int g_wood;
	public int g_ore;
	public int g_silver;
	public int g_steel;
	public int t_food;
	public int t_wood;
	public int t_ore;
	public int t_silver;
	public int t_steel;	
	public int freeWishes;
	public long resetTime;

	public int critical;
	/// <summary>
	/// Amounts gained by the latest decoded wish, read by GetCategoryAndQuantity.
	/// </summary>
	public int food;
	public int wood;
	public int ore;
	public int silver;
	public int steel;	

	private static WishWellPayload m_Instance;

	private WishWellPayload()
	{
	}
	
	public event System.Action onWishWellDataUpdated;

	public static WishWellPayload Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new WishWellPayload();
			}
			return m_Instance;
		}
	}

	public static void Dispose()
	{
		m_Instance = null;
	}

	private int goldWishes 
	{
		get { return g_food + g_wood + g_ore + g_silver + g_steel; }
	}

	private int totalWishes 
	{
		get { return t_food + t_wood + t_ore + t_silver + t_steel; }
	}

	public void Decode(object data)
	{
		Hashtable hashtable = data as Hashtable;
		DB.DatabaseTools.UpdateData(hashtable, "gem", ref gems);
		DB.DatabaseTools.UpdateData(hashtable, "g_food", ref g_food);
		DB.DatabaseTools.UpdateData(hashtable, "g_wood", ref g_wood);
		DB.DatabaseTools.UpdateData(hashtable, "g_ore", ref g_ore);
		DB.DatabaseTools.UpdateData(hashtable, "g_silver", ref g_silver);
		DB.DatabaseTools.UpdateData(hashtable, "g_steel", ref g_steel);
		DB.DatabaseTools.UpdateData(hashtable, "t_food", ref t_food);
		DB.DatabaseTools.UpdateData(hashtable, "t_wood", ref t_wood);
		DB.DatabaseTools.UpdateData(hashtable, "t_ore", ref t_ore);
		DB.DatabaseTools.UpdateData(hashtable, "t_silver", ref t_silver);
		DB.DatabaseTools.UpdateData(hashtable, "t_steel", ref t_steel);
		DB.DatabaseTools.UpdateData(hashtable, "reset", ref resetTime);
		DB.DatabaseTools.UpdateData(hashtable, "critical", ref critical);
		// Cleared before reading, so amounts from an earlier wish do not carry into this result.
		this.food = 0;
		this.wood = 0;
		this.ore = 0;
		this.silver = 0;
		this.steel = 0;
		DB.DatabaseTools.UpdateData(hashtable, "food", ref food);
		DB.DatabaseTools.UpdateData(hashtable, "wood", ref wood);
		DB.DatabaseTools.UpdateData(hashtable, "ore", ref ore);
		DB.DatabaseTools.UpdateData(hashtable, "silver", ref silver);
		DB.DatabaseTools.UpdateData(hashtable, "steel", ref steel);
		// Counts the wishes not paid with gold; e.g. 12 total and 5 gold gives 7.
		freeWishes = totalWishes - goldWishes;
		
		if (onWishWellDataUpdated != null) {
			onWishWellDataUpdated();
		}
	}

	public string GetCategoryAndQuantity(out int quantity)
	{
		// Checked in fixed order: food, wood, ore, silver, steel. The first positive amount wins.
		// When none is positive, the quantity is 0 and the name is empty.
		if (food > 0)
		{
			quantity = food;
			return "food";
		}
		if (wood > 0)
		{
			quantity = wood;
			return "wood";
		}
		if (ore > 0)
		{
			quantity = ore;
			return "ore";
		}
        if (silver > 0)
        {
            quantity = silver;
            return "silver";
        }
        if (steel > 0)
        {
            quantity = steel;
            return "steel";
        }
        quantity = 0;
		return string.Empty;
	}

	public int GetGoldWishes(string type)
	{
		// Unknown names return 0.
		switch (type)
		{
			case "food":
				return g_food;

			case "wood":
				return g_wood;

			case "ore":
				return g_ore;

			case "silver":
				return g_silver;

			case "steel":
				return g_steel;
			default:
				return 0;
		}
	}

	public int GetTotalWishes(string type)
	{
		switch (type)
		{
			case "food":
				return t_food;

			case "wood":
				return t_wood;

			case "ore":
				return t_ore;

			case "silver":
				return t_silver;

			case "steel":
				return t_steel;
			default:
				return 0;
		}
	}
}
