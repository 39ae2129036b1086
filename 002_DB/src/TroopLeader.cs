using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One side's leader in a battle report: who, where (coordinates as text), the dragon that went
/// along, the items won, and the boosts that were in force.
/// </summary>
public class TroopLeader
{
	public string uid;
	public string name;
	public string acronym;
	public string portrait;
	public string k;
	public string x;
	public string y;
	/// <summary>
	/// The dragon's level, tendency and skills (see DragonSkillForWarReportComponentData); null
	/// when no dragon went along.
	/// </summary>
	public Hashtable dragon;
	/// <summary>
	/// Item internal id to the count won.
	/// </summary>
	public Dictionary<string, int> rewards;
	/// <summary>
	/// Benefit short id to its value as a fraction ("0.25").
	/// </summary>
	public Dictionary<string, string> battle_boost;

	/// <summary>
	/// Adds one row per boost whose property is defined, with the property's name and icon and the
	/// fraction as a percentage; boosts with no property definition are logged and skipped.
	/// </summary>
	public void SummarizeBoostDetail(ref List<BoostInfo.Data> res)
	{
		if (battle_boost == null)
			return;
		foreach (var v in battle_boost)
		{
			string longid = DB.DBManager.inst.DB_Local_Benefit.GetLongID(v.Key);
			var propdef = ConfigManager.inst.DB_Properties[longid];
			if (propdef == null)
			{
				Debug.LogWarning("wrong boost~~~ " + longid);
				continue;
			}
			BoostInfo.Data tmp = new BoostInfo.Data();
			tmp.name = propdef.Name;
			tmp.icon = "Texture/Benefits/" + propdef.Image;
			tmp.enhance = float.Parse(v.Value, System.Globalization.CultureInfo.InvariantCulture);
			res.Add(tmp);
		}
	}
}
