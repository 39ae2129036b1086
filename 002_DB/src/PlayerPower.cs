/*
 * Declares a constructor and three initialization methods, none of which contain statements.
 */
using UnityEngine;


public class PlayerPower {
    public PlayerPower() {}

	public void Init() {

	}
	
    void InitListeners() {
    }

	public void InitCityDelegates() {
		
	}
}
