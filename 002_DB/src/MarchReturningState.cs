/*
 * Return movement state: it moves with the base logic and, on arrival, plays a scout-specific or
 * general return sound.
 */
using UnityEngine;

public class MarchReturningState : MarchBaseState
{
		public MarchReturningState ()
		{
		}

		public override string Key {
				get {
			return "march_returing";
		}
	}

		protected override void OnStateEnd ()
		{
			switch(StateData.marchType){
		case DB.MarchData.MarchType.scout:
			AudioManager.Instance.PlaySound("sfx_kingdom_scout_return");
			break;
		default:
			AudioManager.Instance.PlaySound("sfx_march_returned");
			break;
		}
	}
}
