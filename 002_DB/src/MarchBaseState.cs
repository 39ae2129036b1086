/*
 * Shared base for the march view's states. OnEnter sets up the view, unless a subclass opts out,
 * and then calls Prepare. Each OnProcess call runs OnProcessHandler, which by default moves the
 * view along its path by server time and hands over to the controller's next state on arrival.
 */
using UnityEngine;
using System.Collections;
using DB;

public class MarchBaseState : IMarchBaseState, IState
{

	/// <summary>
	/// Snap threshold: on arrival, the view is placed exactly on the target only if it is more than
	/// one unit away.
	/// </summary>
	private const float MIN_DISTANCE = 1;

	private MarchViewControler _controler;
	private bool isInitState = false;

	public virtual string Key
	{
		get
		{
			return "march_action";
		}
	}

	public MarchViewControler Controler
	{
		get
		{
			return this._controler;
		}
		
		set
		{
			this._controler = value;
		}
	}

	public bool IsInitState
	{
		get
		{
			return this.isInitState;
		}
		
		set
		{
			this.isInitState = value;
		}
	}



	private Hashtable _data = new Hashtable();

	public Hashtable Data
	{
		get
		{
			return this._data;
		}
		
		set
		{
			this._data = value;
		}
	}

	private bool _ready = false;		

	private MarchViewControler.Data _stateData;

	public MarchViewControler.Data StateData
	{
		get
		{
			return _stateData;
		}
		
		set
		{
			_stateData = value;
		}
	}
	
	public bool IsReady
	{
		get
		{
			return _ready;
		}
		set
		{
			_ready = value;
		}
	}
	
	public void OnEnter()
	{
		if (NeedSetUpMarchView ()) {
			// The return value of SetUpMarchView becomes the troop length on the state data.
			this._stateData.troopLength = this.Controler.SetUpMarchView (_stateData);
		}

		this.Prepare ();
	}

	protected virtual bool NeedSetUpMarchView()
	{
		return true;
	}

	protected virtual void Prepare()
	{
		NGUITools.SetActive(this.Controler.gameObject,true);
		this.Controler.ShowClickCollider ();
		this.Controler.ShowAt(_stateData.startPosition);
		this.Controler.Rotate (_stateData.dirV3);
		this.Controler.CreatePath();
		this.Controler.MoveAction();
	}

	protected virtual void OnProcessHandler()
	{
		this.Move ();
	}
	
	public void OnProcess()
	{
		this.OnProcessHandler ();
	}

	protected void Move()
	{
		// Example: startTime 100, endTime 110 and server time 104 give lerp 0.4, so the view sits
		// 40% of the way from start to target. Before startTime neither branch runs, and the view
		// stays where it is.
		if (NetServerTime.inst.UpdateTime < _stateData.endTime && NetServerTime.inst.UpdateTime > _stateData.startTime) { //Moving
						float lerp = (float)((NetServerTime.inst.UpdateTime - _stateData.startTime) / (_stateData.endTime - _stateData.startTime));
						this.Controler.gameObject.transform.position = Vector3.Lerp (_stateData.startPosition, _stateData.moveTargetPosition, lerp);
						return;
		} else if (NetServerTime.inst.UpdateTime >= _stateData.endTime || _stateData.endTime <= _stateData.startTime) { //Change to next state
				if (Vector3.Distance (this.Controler.gameObject.transform.localPosition, this._stateData.moveTargetPosition) > MIN_DISTANCE) {
						this.Controler.gameObject.transform.localPosition = this._stateData.moveTargetPosition;
				}
				// OnStateEnd runs only when a next state exists, just before the switch.
				if (this.Controler.HasNextState ()) {
						this.OnStateEnd ();
						this.Controler.NextState ();
				}
		}
	}

	protected virtual void OnStateEnd()
	{

	}

	public void OnExit ()
	{

	}
	
	public void Dispose()
	{
		Controler	= null;
		Data 		= null;
	}

	
}
