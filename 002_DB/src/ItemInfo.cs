/*
 * Shows an item's name and icon sprite on the UI from a small data holder.
 */
using UnityEngine;

public class ItemInfo : MonoBehaviour {
	public UILabel name;
	public UISprite icon;
	
	public void SeedData(Data d){
		name.text = d.name;
		icon.spriteName = d.icon;
	}
	
	public class Data{
		public string name;
		public string icon;
	}
}    
