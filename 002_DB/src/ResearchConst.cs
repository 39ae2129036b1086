/*
 * Holds research constants: localization key prefixes per tree, icon path prefixes, and four
 * half-unit direction offsets.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResearchConst
{
    public enum ResearchType
	{
        Troop = 1,
        War = 2,
        City = 3,
        Economic = 4,
	}

	public const string TITLE_SUBFIX = "name";
	public const string DESCRIPTION_SUBFIX = "description";

	/// <summary>
	/// Indexed by slot 0 to 3. The name or description suffix is appended to make a key.
	/// </summary>
	public static string[] RESEARCH_TREE_KEY_PREFIXS = {
		"research_tree_city_development_",
		"research_tree_economy_",
		"research_tree_troop_",
		"research_tree_trap_"
	};

	/// <summary>
	/// Because the first entry is empty, index n here names the same tree as index n-1 of
	/// RESEARCH_TREE_KEY_PREFIXS.
	/// </summary>
	public static string[] RESEARCH_CION_PREFIX = {
		string.Empty,
		"Texture/ResearchIcons/City Development/ui_",
		"Texture/ResearchIcons/Economy/ui_",
		"Texture/ResearchIcons/Troop/ui_",
		"Texture/ResearchIcons/Trap/ui_"
	};


    private static List<Vector2> directions;
    /// <summary>
    /// Built on first read, in order up, right, down, left, each half a unit long.
    /// </summary>
    public static List<Vector2> Direction
    {
        get
        {
            if (directions == null)
            {
                directions = new List<Vector2>();
                directions.Add(new Vector2(0, 0.5f));
                directions.Add(new Vector2(0.5f, 0));
                directions.Add(new Vector2(0, -0.5f));
                directions.Add(new Vector2(-0.5f, 0));
            }
            return directions;
        }
    }
}
