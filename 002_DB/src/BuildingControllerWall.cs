/*
 * Wall controller: adds a defense button after the base buttons, and after every level change
 * searches its hierarchy for the transform named "Crack".
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

public class BuildingControllerWall : BuildingControllerNew
{
	public Transform crack;

	public override void AddActionButton(ref List<CityCircleBtnPara> ftl)
	{
		base.AddActionButton(ref ftl);
		CityCircleBtnPara para = new CityCircleBtnPara(AtlasType.Gui_2, "icon_defend", "id_wall_defense", new EventDelegate(new EventDelegate.Callback(CitadelSystem.inst.OnWallDefensePressed)), true, null, null, null);
		ftl.Add(para);
	}

	public override void SetLevel(int value)
	{
		base.SetLevel(value);
		crack = FindGameObject(base.transform, "Crack");
	}

	/// <summary>
	/// Depth-first search that also checks the root; returns the first match or null.
	/// </summary>
	private static Transform FindGameObject(Transform root, string name)
	{
		if (root.gameObject.name == name)
		{
			return root;
		}
		for (int childCount = root.childCount, i = 0; i < childCount; i++)
		{
			Transform child = root.GetChild(i);
			Transform found = FindGameObject(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}
}
