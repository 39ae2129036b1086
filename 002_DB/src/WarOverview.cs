using UnityEngine;
using System.Collections;

/// <summary>
/// One side's header in a battle report: name, portrait, location, power and troops lost, and the
/// dragon that went along.
/// </summary>
public class WarOverview : MonoBehaviour
{
	public UILabel playername;
	public UITexture icon;
	public UILabel position;
	public UILabel powerlost;
	public UILabel trooplost;
	public DragonSkillForWarReportComponent dsc;

	public void SeedData(Data d)
	{
		playername.text = d.name;
		BuilderFactory.Instance.HandyBuild(icon, d.icon, null, true);
		position.text = "K: " + d.k + " X: " + d.x + " Y: " + d.y;
		// A zero loss shows as "0"; any other value gets a leading minus, so 150 shows as "-150".
		powerlost.text = (d.powerlost == 0) ? d.powerlost.ToString() : "-" + d.powerlost.ToString();
		trooplost.text = (d.trooplost == 0) ? d.trooplost.ToString() : "-" + d.trooplost.ToString();
		// Without a dragon the component gets no data and hides itself.
		if (d.dsht != null)
			dsc.FeedData<DragonSkillForWarReportComponentData>(d.dsht);
		else
			dsc.FeedData((IComponentData)null);
	}

	public class Data
	{
		public string name;
		public string icon;
		public string k;
		public string x;
		public string y;
		public long powerlost;
		public long trooplost;
		/// <summary>
		/// The dragon's level, tendency and skills; null when no dragon went along.
		/// </summary>
		public Hashtable dsht;
	}
}
