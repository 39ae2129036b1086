/*
 * Holds the fixed sorting order value used for the city dragon.
 */
using UnityEngine;

public class CitySortingOrderConstant  {
    public const int CityDragonSortingOrder = 200;
}
