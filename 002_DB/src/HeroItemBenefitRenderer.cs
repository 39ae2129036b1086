using UnityEngine;

/// <summary>
/// One bonus of an equipment item: the property's name, its value as shown and its icon.
/// </summary>
public class HeroItemBenefitRenderer : MonoBehaviour
{
	[SerializeField]
	private UILabel m_Name;

	[SerializeField]
	private UILabel m_Value;

	[SerializeField]
	private UITexture m_Icon;

	public void SetData(string name, string value, string imagePath)
	{
		m_Name.text = name;
		m_Value.text = value;
		BuilderFactory.Instance.HandyBuild(m_Icon, imagePath);
	}

	private void OnDestroy()
	{
		BuilderFactory.Instance.Release(m_Icon);
	}
}
