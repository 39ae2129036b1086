using UnityEngine;

/// <summary>
/// Row of the keep's info dialog: a kind of building and its level.
/// </summary>
public class StrongholdBuildingInfoItem : MonoBehaviour
{
	public UILabel mName;
	public UILabel mLevel;

	public void SetDetails(string name, int level)
	{
		mName.text = name;
		mLevel.text = level.ToString();
	}
}
