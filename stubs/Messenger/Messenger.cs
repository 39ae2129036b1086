// Replacement for the Messenger event library: a global table of named events and their listeners,
// which MessengerHelper empties when a scene ends so that no listener outlives it. Written from the
// game's calls only: the game calls Cleanup and adds no listeners itself.
using System;
using System.Collections.Generic;

public static class Messenger
{
	static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

	/// <summary>Removes every event and its listeners.</summary>
	public static void Cleanup()
	{
		eventTable.Clear();
	}
}
