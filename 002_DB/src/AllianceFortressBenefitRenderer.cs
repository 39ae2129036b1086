/*
 * Shows one fortress benefit row: sets the title and content labels and builds the icon texture
 * from the image name.
 */
using UnityEngine;

public class AllianceFortressBenefitRenderer : MonoBehaviour
{
	public UILabel m_Title;
	public UILabel m_Content;
	public UITexture m_Icon;

	public void SetData(string title, string content, string image)
	{
		m_Title.text = title;
		m_Content.text = content;

		BuilderFactory.Instance.HandyBuild(m_Icon, image, null, true);
	}
}
