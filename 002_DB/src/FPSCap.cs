/*
 * Computes a target interval of 1/frameRate seconds, measures the real time between LateUpdate
 * calls, and keeps the object alive across scene loads.
 */
using UnityEngine;

public class FPSCap : MonoBehaviour {
    float oldTime, theDeltaTime;
    float curTime, timeTaken;
    public int frameRate = 30;

    void Start () {
        // With the default frameRate of 30 this is about 0.0333 seconds.
        theDeltaTime = 1.0f/frameRate;
        oldTime = Time.realtimeSinceStartup;


        DontDestroyOnLoad(this);
    }
	
    void LateUpdate () {
        curTime = Time.realtimeSinceStartup;
        timeTaken = curTime - oldTime;

        if(timeTaken < theDeltaTime )
        {
        }
        oldTime = Time.realtimeSinceStartup;

    }
}
