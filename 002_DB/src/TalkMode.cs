/*
 * Shows the localized text for a string parameter, wrapped in fixed markup.
 */
using UnityEngine;

public class TalkMode : MonoBehaviour, INPCMode {
	public UILabel content;
	public void SeedData(object param)
	{
		content.text = "[381400]" + I2.Loc.ScriptLocalization.Get(param as string, false) + "[-]";
	}
}
