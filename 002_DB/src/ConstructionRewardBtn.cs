using UnityEngine;

/// <summary>
/// One reward row of the construction and research panels: icon, value and name.
/// </summary>
public class ConstructionRewardBtn : MonoBehaviour
{
	public UITexture mIcon;
	public UILabel mValue;
	public UILabel mName;

	/// <summary>
	/// A null icon or name keeps the row's own (the hero XP and power rows carry theirs).
	/// </summary>
	public void SetDetails(string icon, string value, string name)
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
	}
}
