using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The construction dialog's note of what the building level unlocks: the names of the researches
/// that it opens, placed below the dialog's last reward row. Hidden when it unlocks none.
/// </summary>
public class ConstructionInfoComponent : MonoBehaviour
{
	public UILabel mContent;

	/// <summary>
	/// Can run again with each new last row; it then only moves below that row. The row is a
	/// sibling of this object, so both share local coordinates; a null row leaves the place as is.
	/// </summary>
	public void FeedContent(BuildingInfo info, GameObject lastRow)
	{
		List<TechLevel> unlocked = ResearchManager.inst.GetUnlockTechLevel(info.internalId);
		if (unlocked.Count == 0)
		{
			gameObject.SetActive(false);
			return;
		}
		gameObject.SetActive(true);

		List<string> names = new List<string>(unlocked.Count);
		for (int i = 0; i < unlocked.Count; i++)
		{
			names.Add(unlocked[i].Name);
		}
		mContent.text = string.Join(", ", names.ToArray());

		if (lastRow != null)
		{
			UIWidget row = lastRow.GetComponent<UIWidget>();
			float rowHeight = row == null ? 0f : row.height;
			Utils.SetLPY(gameObject, lastRow.transform.localPosition.y - rowHeight);
		}
	}
}
