/*
 * Fills one benefit row: a name label, a level label and a content label, with the content
 * alignment set before its text.
 */
using UnityEngine;

public class ResearchBennifitContent : MonoBehaviour
{
	public UILabel headDescription;
	public UILabel level;
	public UILabel content;

	public void SetContent(string bennifitName, string level, string content, NGUIText.Alignment alignment)
	{
		headDescription.text = bennifitName;
		this.level.text = level;
		this.content.alignment = alignment;
		this.content.text = content;
	}
}
