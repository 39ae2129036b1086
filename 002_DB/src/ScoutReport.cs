/*
 * Holds a scout report's body. Two helpers convert the scouted resources into ItemInfo rows and
 * the battle boosts into a "boost" tier of ScoutBar rows.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoutReport {
	public ScoutReportContent body;
}

public class ScoutReportContent {
	public string k;
	public string x;
	public string y;
	public string user_name;
	public string acronym;
	public string portrait;
	public string power;
	public Dictionary<string, string> resource;
	public Dictionary<string, DefendTroopDetail> troops;
	public Dictionary<string, string> battle_boost;
	
	public void SummarizeResourceReward(ref List<ItemInfo.Data> res){
		// With no resources, res is left unchanged.
		if( resource==null) return;
		foreach(var v in resource){
			ItemInfo.Data tmp = new ItemInfo.Data();
			tmp.name = v.Value;
			// The name field carries the amount string, and the icon name is the resource key plus
			// "_icon".
			tmp.icon = v.Key + "_icon";
			res.Add(tmp);
		}
	}
	
	public void SummarizeDefendBoost(ref DefendInfo.Data did){
		if(battle_boost != null && battle_boost.Count != 0){
			// did.tier is replaced only when at least one boost exists; otherwise it is left
			// untouched.
			did.tier = new Dictionary<string, List<ScoutBar.Data>>();
			List<ScoutBar.Data> resList = new List<ScoutBar.Data>();
			did.tier.Add("boost", resList);
			foreach(var v in battle_boost){
				ScoutBar.Data tmp = new ScoutBar.Data();
				string longid = DB.DBManager.inst.DB_Local_Benefit.GetLongID(v.Key);
				var propdef = ConfigManager.inst.DB_Properties[longid];
				if ( propdef != null)
				{
					tmp.icon = "Texture/Benefits/" + propdef.Image;
					tmp.name= ConfigManager.inst.DB_Properties[longid].Name;
					// The boost value is a fraction shown as a percentage, so "0.25" becomes
					// "+25%".
					tmp.count = "+" + float.Parse(v.Value) * 100f + "%";
					did.tier["boost"].Add(tmp);					
				}
				else
				{
					// A boost with no property definition is logged and skipped.
					Debug.LogWarning("wrong boost~~~ " + longid); 
					continue;
				}
			}
		}
	}
}
