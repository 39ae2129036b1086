using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The defence part of a scout report.
/// </summary>
public class DefendInfo : MonoBehaviour
{
	public class Data
	{
		/// <summary>
		/// Rows by group ("boost" holds the defender's boosts, see ScoutReportContent.SummarizeDefendBoost).
		/// </summary>
		public Dictionary<string, List<ScoutBar.Data>> tier;
	}
}
