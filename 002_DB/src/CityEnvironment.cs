/*
 * Holds the static wind force that other scripts read; Start does nothing.
 */
using UnityEngine;

public class CityEnvironment : MonoBehaviour
{
    public static Vector3 WindForce = new Vector3(1, 0, 0);
    void Start()
    {
    }
}
