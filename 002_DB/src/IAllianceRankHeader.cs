using System;
using UnityEngine;
using DB;

/// <summary>
/// A collapsible header listing the members of one rank of an alliance; a component implements it.
/// </summary>
public interface IAllianceRankHeader
{
	GameObject gameObject { get; }

	/// <summary>
	/// Fills the header with the alliance's members of that title, expanded or not; onClicked runs
	/// when a tap expands or collapses it.
	/// </summary>
	void SetData(AllianceData allianceData, int title, bool expand, Action onClicked);
}
