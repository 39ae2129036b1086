/*
 * Copies a Data record into the name and enhance labels. Enhance gets "+" when it is positive and
 * a space otherwise. With ispercent it is multiplied by 100 and "%" is added, so 0.15 shows
 * "+15%".
 */
using UnityEngine;

public class BoostInfo : MonoBehaviour {

	public UILabel name;
	public UITexture icon;
	public UILabel enhance;

	public void SeedData( BoostInfo.Data d)
	{
		name.text = d.name;

		string prefix = d.enhance > 0 ? "+" : " ";

		if(d.ispercent)
		{
			enhance.text = prefix + d.enhance * 100.0f + "%";
		}
		else
		{
			enhance.text = prefix + d.enhance;
		}
	}

	public class Data
	{
		public string name;
		public string icon;
		public float enhance;
		public int pri;
		public bool ispercent = true;
	}
}
