/*
 * Floating result of one wish. SetData shows the gained amount, a multiplier label only when
 * critical is above 1, and the icon for the resource type, and OnFinished destroys the object.
 * E.g. a gain of 5000 with critical 2 shows both labels, while with critical 1 the multiplier is
 * hidden.
 */
using UnityEngine;

public class WishWellAnimController : MonoBehaviour {
	public UILabel m_Quantity;
	public UILabel m_Critical;
	public UITexture m_Icon;

	public void SetData(string type, int gain, int critical)
	{
		string gainString = Utils.FormatThousands(gain.ToString());
		string criticalString = Utils.FormatThousands(critical.ToString());

		m_Quantity.text = gainString;
		m_Critical.text = "x" + criticalString;
		m_Critical.gameObject.SetActive(critical > 1);

		SetTexture(type);
	}

	public void OnFinished()
	{
		Destroy(gameObject);
	}

	private void SetTexture(string type)
	{
		// A type outside these five cases leaves the icon untouched.
		switch (type)
		{
			case "food":
				BuilderFactory.Instance.HandyBuild(m_Icon, "Texture/BuildingConstruction/food_icon", null);
				break;

			case "wood":
				BuilderFactory.Instance.HandyBuild(m_Icon, "Texture/BuildingConstruction/wood_icon", null);
				break;

			case "ore":
				BuilderFactory.Instance.HandyBuild(m_Icon, "Texture/BuildingConstruction/ore_icon", null);
				break;

			case "silver":
				BuilderFactory.Instance.HandyBuild(m_Icon, "Texture/BuildingConstruction/silver_icon", null);
				break;

			case "steel":
				BuilderFactory.Instance.HandyBuild(m_Icon, "Texture/BuildingConstruction/steel_icon", null);
				break;
		}
	}
}
