/*
 * Holds six fixed equipment quality colours and a map from quality levels 0 to 5 to those colours.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

public class EquipmentConst{

	public static Color QUALITY_0 = Utils.GetColorFromHex(0x868a84);
	public static Color QUALITY_1 = Utils.GetColorFromHex(0x339025);
	public static Color QUALITY_2 = Utils.GetColorFromHex(0x3974a7);
	public static Color QUALITY_3 = Utils.GetColorFromHex(0x98339e);
	public static Color QUALITY_4 = Utils.GetColorFromHex(0xc96101);
	public static Color QUALITY_5 = Utils.GetColorFromHex(0xd1a414);

    /// <summary>
    /// Only keys 0 to 5 exist, and reading any other level through the indexer throws
    /// KeyNotFoundException.
    /// </summary>
    public static Dictionary<int, Color> QULITY_COLOR_MAP = new Dictionary<int, Color>(){
        {0, QUALITY_0},
        {1, QUALITY_1},
        {2, QUALITY_2},
        {3, QUALITY_3},
        {4, QUALITY_4},
        {5, QUALITY_5}
    };

}
