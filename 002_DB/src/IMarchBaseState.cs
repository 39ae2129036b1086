/// <summary>
/// A phase of a march's troop view (move, attack, returning, done), filled from the march row
/// before the view's state machine enters it.
/// </summary>
public interface IMarchBaseState : IState
{
	MarchViewControler Controler { get; set; }

	/// <summary>
	/// True when this is the first state the view enters for its march.
	/// </summary>
	bool IsInitState { get; set; }

	/// <summary>
	/// Set once StateData holds this phase's data; a state that is not ready is not entered.
	/// </summary>
	bool IsReady { get; set; }

	MarchViewControler.Data StateData { get; set; }
}
