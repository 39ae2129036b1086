using UnityEngine;

/// <summary>
/// One requirement row of the construction and research panels: icon, amount ("owned/needed" or
/// a level), name, a mark telling whether it is met and a button to get more or go to it. For an
/// item row it keeps the shop entry that the button buys.
/// </summary>
public class ConstructionRequirementBtn : MonoBehaviour
{
	public UITexture mIcon;
	public UILabel mValue;
	public UILabel mName;
	public GameObject mMetMark;
	public GameObject mUnmetMark;
	public GameObject mGetMoreBtn;
	public UILabel mGetMoreLabel;

	private ShopStaticInfo _shopInfo;

	/// <summary>
	/// A null icon or name keeps the row's own (the resource rows carry theirs). The button shows
	/// only when the row has one (hasButton) and the requirement is not met.
	/// </summary>
	public void SetDetails(string icon, string value, string name, bool met, bool hasButton)
	{
		if (!string.IsNullOrEmpty(icon))
		{
			BuilderFactory.Instance.HandyBuild(mIcon, icon, null, true);
		}
		mValue.text = value;
		if (name != null)
		{
			mName.text = name;
		}
		mMetMark.SetActive(met);
		mUnmetMark.SetActive(!met);
		mGetMoreBtn.SetActive(hasButton && !met);
	}

	public void SetLabel(string label)
	{
		mGetMoreLabel.text = label;
	}

	public void SetShopInfo(ShopStaticInfo shopInfo)
	{
		_shopInfo = shopInfo;
	}

	public ShopStaticInfo GetShopInfo()
	{
		return _shopInfo;
	}

	/// <summary>
	/// The button to get more shows while the amount owned is below the amount needed.
	/// </summary>
	public void SetRequirement(double amount, double need)
	{
		mGetMoreBtn.SetActive(amount < need);
	}
}
