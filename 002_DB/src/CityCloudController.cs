/*
 * Scales its particle system's start speed once at start, by speedScale times the x component of
 * the shared wind force.
 */
using UnityEngine;

public class CityCloudController : MonoBehaviour
{
    
	public float speedScale = 1;

	void Start ()
	{
		GetComponent<ParticleSystem>().startSpeed *= speedScale * CityEnvironment.WindForce.x;
	}

}
