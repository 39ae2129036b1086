/*
 * Empty MonoBehaviour whose Start and Update hooks do nothing.
 */
using UnityEngine;

public class ContactBar : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
