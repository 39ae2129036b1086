using UnityEngine;

/// <summary>
/// One bonus row of the hero stats view: the property's name and its value as shown. Dragging the
/// row drags the scroll view it is given.
/// </summary>
public class ItemSkillBenefitSlot : MonoBehaviour
{
	public UILabel benefitName;
	public UILabel benefitValue;
	public UIDragScrollView dragScrollView;

	public void SetScrollView(UIScrollView scrollView)
	{
		dragScrollView.scrollView = scrollView;
	}

	/// <summary>
	/// propertyId is the property's internal id; value is already formatted by the caller.
	/// </summary>
	public void Setup(int propertyId, string value)
	{
		benefitName.text = ConfigManager.inst.DB_Properties[propertyId].Name;
		benefitValue.text = value;
	}
}
