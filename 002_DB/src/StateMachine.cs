using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds states by key and runs one at a time: SetState leaves the current state and enters the
/// new one, Process steps the current one.
/// </summary>
public class StateMachine
{
	private Dictionary<string, IState> m_States = new Dictionary<string, IState>();
	private IState m_CurrState = null;

	public IState CurrState
	{
		get { return m_CurrState; }
	}

	/// <summary>
	/// A later state with the same key takes the place of the earlier one.
	/// </summary>
	public void AddState(IState state)
	{
		m_States[state.Key] = state;
	}

	/// <summary>
	/// Leaves the current state, then enters the given one; data, when not null, becomes the new
	/// state's data first.
	/// </summary>
	public void SetState(IState state, Hashtable data)
	{
		if (m_CurrState != null)
			m_CurrState.OnExit();
		m_CurrState = state;
		if (m_CurrState == null)
			return;
		if (data != null)
			m_CurrState.Data = data;
		m_CurrState.OnEnter();
	}

	public void Process()
	{
		if (m_CurrState != null)
			m_CurrState.OnProcess();
	}

	/// <summary>
	/// Leaves the current state and disposes every state added.
	/// </summary>
	public void Dispose()
	{
		if (m_CurrState != null)
			m_CurrState.OnExit();
		m_CurrState = null;
		foreach (IState state in m_States.Values)
			state.Dispose();
		m_States.Clear();
	}
}
