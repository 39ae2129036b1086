using UnityEngine;

public class TestProJect : MonoBehaviour {

	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
	}

    /// <summary>
    /// Root motion is replaced: the object moves forward along z at Runspeed units per second.
    /// </summary>
    void OnAnimatorMove()
    {
        Animator anima = GetComponent<Animator>();
        if (anima)
        {
            Vector3 newPosition = transform.position;
            newPosition.z += anima.GetFloat("Runspeed") * Time.deltaTime;
            transform.position = newPosition;
        }
        
    }
}
