using UnityEngine;

/// <summary>
/// One row of a scout report: an icon, a name and a count as text.
/// </summary>
public class ScoutBar : MonoBehaviour
{
	public class Data
	{
		public string icon;
		public string name;
		public string count;
	}
}
