/*
 * Short-lived spirit text: the setter fills the label when one is set, and OnFinished destroys the
 * object.
 */
using UnityEngine;

public class SpiritDecrease : MonoBehaviour {
	[SerializeField] private UILabel m_SpiritValue;

	public string spirit
	{
		set
		{
			if (m_SpiritValue != null)
			{
				m_SpiritValue.text = value;
			}
		}
	}

	public void OnFinished()
	{
		Destroy(gameObject);
	}
}
