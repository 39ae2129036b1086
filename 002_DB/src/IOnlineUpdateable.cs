using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A roster entry that shows which of its members are online; a component implements it.
/// </summary>
public interface IOnlineUpdateable
{
	GameObject gameObject { get; }

	/// <summary>
	/// Marks online the members whose chat channel is in onlineChannels, the others offline.
	/// </summary>
	void UpdateOnlineStatus(List<long> onlineChannels);
}
