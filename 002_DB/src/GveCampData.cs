using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A GvE camp as the server tells it (Map:loadGveCampInfo): the bosses that guard it, in the order
/// that a rally names them by index, each by its id in the gve_boss table.
/// </summary>
public class GveCampData
{
	public List<string> bossIds = new List<string>();

	/// <summary>
	/// Reads the "bosses" list of the reply; false when there is none.
	/// </summary>
	public bool Decode(object orgData)
	{
		bossIds.Clear();
		Hashtable data = orgData as Hashtable;
		ArrayList bosses = data != null ? data["bosses"] as ArrayList : null;
		if (bosses == null)
		{
			return false;
		}
		for (int i = 0; i < bosses.Count; i++)
		{
			bossIds.Add(bosses[i].ToString());
		}
		return true;
	}
}
