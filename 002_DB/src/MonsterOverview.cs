/*
 * Fills a summary panel for a fight against a monster: target name and icon texture, map
 * coordinates, power lost and troop totals.
 */
using UnityEngine;
using System.Collections;

public class MonsterOverview : MonoBehaviour {
	public UILabel playername;
	public UITexture icon;
	public UILabel position;
	public UILabel powerlost;
	public UILabel totalTroop;
	public UILabel wounded;
	public UILabel survived;
	public DragonSkillForWarReportComponent dsc;
	
	public void SeedData(Data d){
		playername.text = d.name;
		BuilderFactory.Instance.HandyBuild(icon, d.icon, null, true);
		position.text = "K: " + d.k + " X: " + d.x + " Y: " + d.y;
		// A nonzero loss gets a leading minus, so 1500 shows as "-1500" and 0 shows as "0".
		powerlost.text = (d.powerlost==0)?d.powerlost.ToString():"-"+d.powerlost.ToString();
		totalTroop.text = d.totalTroop.ToString();
		wounded.text = d.wounded.ToString();
		survived.text = d.survived.ToString();
	}
	
	public class Data{
		public string name;
		public string icon;
		public string k;
		public string x;
		public string y;
		public long powerlost;
		public long totalTroop;
		public long wounded;
		public long survived;
        public Hashtable dsht;
	}
}
