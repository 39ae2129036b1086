using System.Collections;

/// <summary>
/// One state of a StateMachine, known by its Key, with its own data table.
/// </summary>
public interface IState
{
	string Key { get; }

	Hashtable Data { get; set; }

	void OnEnter();

	void OnProcess();

	void OnExit();

	void Dispose();
}
