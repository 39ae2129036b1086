/*
 * Exposes public methods that take an index into one of three lists set in the inspector: particle
 * systems, game objects and audio sources. Each method plays, stops, activates or deactivates the
 * element at that index. Before that, the matching IsNullCheck overload runs, and the call does
 * nothing when the array is null, the index is not below its Length, or the slot is empty.
 */
using UnityEngine;

public class AnimationEvents : MonoBehaviour
{
	public ParticleSystem[] particles;
	public GameObject[] gameObjects;
	public AudioSource[] audioSources;

	/// <summary>
	/// Returns false only when the array exists, Length is greater than index and the slot is
	/// non-null. Callers act only on false, so with an array of length 2, index 2 returns true and
	/// is skipped.
	/// </summary>
	bool IsNullCheck( ParticleSystem[] particleArray, int index )
	{
		if ( particleArray != null && particleArray.Length > index && particleArray[index] != null )
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Same rule as the particle overload, applied to game objects.
	/// </summary>
	bool IsNullCheck( GameObject[] gameObjectArray, int index )
	{
		if ( gameObjectArray != null && gameObjectArray.Length > index && gameObjectArray[index] != null )
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Same rule as the particle overload, applied to audio sources.
	/// </summary>
	bool IsNullCheck( AudioSource[] audioSourceArray, int index )
	{
		if ( audioSourceArray != null && audioSourceArray.Length > index && audioSourceArray[index] != null )
		{
			return false;
		}

		return true;
	}

	public void PlayParticleSystem( int particleIndex )
	{
		if ( IsNullCheck( particles, particleIndex ) == false )
		{
			particles[particleIndex].Play();
		}
	}

	public void StopParticleSystem( int particleIndex )
	{
		if ( IsNullCheck( particles, particleIndex ) == false )
		{
			particles[particleIndex].Stop();
		}
	}

	public void SetActiveGameObject( int gameObjectIndex )
	{
		if ( IsNullCheck( gameObjects, gameObjectIndex ) == false )
		{
			gameObjects[gameObjectIndex].SetActive( true );
		}
	}

	public void SetInActiveGameObject( int gameObjectIndex )
	{
		if ( IsNullCheck( gameObjects, gameObjectIndex ) == false )
		{
			gameObjects[gameObjectIndex].SetActive( false );
		}
	}

	public void PlayAudioClip( int audioIndex )
	{
		if ( IsNullCheck( audioSources, audioIndex ) == false )
		{
			audioSources[audioIndex].Play();
		}
	}

	public void StopAudioClip( int audioIndex )
	{
		if ( IsNullCheck( audioSources, audioIndex ) == false )
		{
			audioSources[audioIndex].Stop();
		}
	}
}
