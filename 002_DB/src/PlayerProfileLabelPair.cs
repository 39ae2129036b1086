using UnityEngine;

public class PlayerProfileLabelPair : MonoBehaviour {

	public UILabel nameLabel;
	public UILabel valueLabel;

    /// <summary>
    /// Updates the UI.
    /// nameKey can be changed,value is the end value just like string
    /// </summary>
    /// <param name="nameKey">Name key.</param>
    /// <param name="value">Value.</param>
	public void UpdateUI(string nameKey, string value)
	{
		// Translates the caption key and appends a colon; the value is shown as given.
		this.nameLabel.text = string.Concat (Utils.XLAT(nameKey),":");
		this.valueLabel.text = value;
	}

}
