/*
 * Final march state. It skips view setup and hides the view; once the march system reports ready,
 * it notifies the system with the rally-join id and disposes the controller's owner.
 */
using UnityEngine;

public class MarchDoneState : MarchBaseState
{

	public MarchDoneState ()
	{
	}

	public override string Key {
		get {
			return "march_done";
		}
	}
	
	protected override void Prepare ()
	{
		NGUITools.SetActive(Controler.gameObject,false);
	}

	bool isRemove = false;

	private void DoneHandler ()
	{
		// isRemove makes this run at most once.
		if (!this.isRemove && GameEngine.Instance.marchSystem.IsReady) {
				this.isRemove = true;
				GameEngine.Instance.marchSystem.MarchDoneHandler (Controler.rallyJoinMarchId);
				if (this.Controler != null) {
						this.Controler.owner.Dispose ();
				}
		}
	}

	protected override void OnProcessHandler ()
	{
		this.DoneHandler ();
	}

	protected override bool NeedSetUpMarchView()
	{
		return false;
	}
}
