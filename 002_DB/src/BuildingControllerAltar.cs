/*
 * A city building that uses only the base controller's behaviour.
 */
using UnityEngine;

public class BuildingControllerAltar : BuildingControllerNew
{
}
