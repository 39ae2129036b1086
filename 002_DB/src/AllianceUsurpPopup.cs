using UnityEngine;

/// <summary>
/// The yes/no box that asks whether to take over the alliance's leadership, with the price in gold
/// that the caller writes into goldLabel.
/// </summary>
public class AllianceUsurpPopup : MessageBoxWith2Buttons
{
	public UILabel goldLabel;
}
