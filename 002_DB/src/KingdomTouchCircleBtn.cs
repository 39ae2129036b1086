using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One button of the kingdom touch circle. Init shows a CityCircleBtnPara: its icon and label, and
/// whether it can be tapped; a tap on an enabled button runs the button's action and closes the
/// circle.
/// </summary>
public class KingdomTouchCircleBtn : MonoBehaviour
{
	public UISprite icon;
	public UILabel label;

	private CityCircleBtnPara m_Para;
	private List<EventDelegate> m_OnClick = new List<EventDelegate>();

	public void Init(CityCircleBtnPara para)
	{
		m_Para = para;
		// Named after its label's key, as the city's circle names its buttons.
		gameObject.name = para.locKey;
		icon.spriteName = para.spriteName;
		label.text = Utils.XLAT(para.locKey);
		m_OnClick.Clear();
		if (para.ed != null)
		{
			m_OnClick.Add(para.ed);
		}
	}

	void OnClick()
	{
		if (m_Para == null || !m_Para.enable)
		{
			return;
		}
		// The circle is closed first: Close empties the shared button list, which the action may
		// fill again to open another circle.
		List<EventDelegate> onClick = new List<EventDelegate>(m_OnClick);
		UI.UIManager.inst.CloseKingdomTouchCircle();
		EventDelegate.Execute(onClick);
	}
}
