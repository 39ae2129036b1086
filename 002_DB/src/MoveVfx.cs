/*
 * An effect that jumps back to its first recorded world position each time it plays. It then moves
 * linearly with iTween to the x and y of to, keeping its own z, over duration seconds after delay.
 * When the tween ends it stops itself and notifies OnMoveCompleteHandler.
 */
using UnityEngine;

public class MoveVfx : VfxBase
{

	public float duration = 10;
	public Transform from;
	public Transform to;

	bool init = false;
	Vector3 vect = Vector3.zero;
	Vector3 orginPoint = Vector3.zero;

	float time;

	[System.NonSerialized]
	public float delay=0;

	public System.Action<MoveVfx> OnMoveCompleteHandler;

	public override void Play(Transform target)
	{
		gameObject.SetActive (true);
		base.Play(target);

        // The start position is captured only on the first play, so later plays restart from the
        // same point even after the object has moved.
        if (!init)
        {
            vect = gameObject.transform.position;
            init = true;
        }

        gameObject.transform.position = vect;
		// oncomplete names the method iTween invokes on this object when the move ends.
		iTween.MoveTo (gameObject, iTween.Hash (
			"x", to.position.x,
			"y", to.position.y,
			"z", vect.z,
			"time", duration, 
			"easetype", "Linear", 
			"isLocal", false, 
			"oncomplete", "OnCompleteHandler",
			"delay",delay
		));
	}

	public void OnCompleteHandler()
	{
		Stop ();
		if (OnMoveCompleteHandler != null) 
			OnMoveCompleteHandler(this);
	}
}
