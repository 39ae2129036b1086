using UnityEngine;

/// <summary>
/// A row of the battle report's troop details: one unit of one member, with what became of it.
/// </summary>
public class SoldierInfo : MonoBehaviour
{
	public class Data
	{
		public string name;
		public string icon;
		public long kill;
		public long dead;
		public long wounded;
		public long survived;
	}
}
