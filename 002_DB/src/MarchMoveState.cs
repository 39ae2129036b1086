/*
 * Outbound movement state. It uses the base movement, plays a start sound chosen by march type,
 * and plays an arrival sound only for gather and scout.
 */
using UnityEngine;
using DB;

public class MarchMoveState : MarchBaseState
{
	public MarchMoveState ()
	{
	}

	public override string Key {
		get {
			return "march_move";
		}
	}

		protected override void Prepare ()
		{
				base.Prepare ();
				// Scout, trade/gather and all other types each get their own start sound.
				switch (StateData.marchType) {
				case MarchData.MarchType.scout:
						AudioManager.Instance.PlaySound ("sfx_kingdom_scout_begin");
						break;
				case MarchData.MarchType.trade:
				case MarchData.MarchType.gather:
						AudioManager.Instance.PlaySound ("sfx_march_resources");
						break;
				default:
						AudioManager.Instance.PlaySound ("sfx_march_begin");
						break;
				}
		}

		protected override void OnProcessHandler ()
		{
				base.OnProcessHandler ();
				// A rally march is recalled mid-move once the rally is done and returning data is
				// available.
				if (StateData.marchType == MarchData.MarchType.rally) {
						if (Controler.RallyIsDone() && Controler.HasReturingStateData()) {
								this.Controler.RecallHandler();
						}
				}
		}
	
		protected override void OnStateEnd ()
		{
				// Types without a case here arrive silently.
				switch (StateData.marchType) {
				case MarchData.MarchType.gather:
						AudioManager.Instance.PlaySound ("sfx_march_arrive");
						break;
				case MarchData.MarchType.scout:
						AudioManager.Instance.PlaySound ("sfx_kingdom_scout_arrive");
						break;
				}
		}
}
