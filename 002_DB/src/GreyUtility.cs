using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Greys out every widget under an object (each colour turned to its grey of the same brightness)
/// and gives them their own colours back.
/// </summary>
public static class GreyUtility
{
	private static Dictionary<UIWidget, Color> _colors = new Dictionary<UIWidget, Color>();

	public static void Grey(GameObject go)
	{
		foreach (UIWidget widget in go.GetComponentsInChildren<UIWidget>(true))
		{
			if (!_colors.ContainsKey(widget))
			{
				_colors[widget] = widget.color;
			}
			Color c = _colors[widget];
			float grey = c.r * 0.299f + c.g * 0.587f + c.b * 0.114f;
			widget.color = new Color(grey, grey, grey, c.a);
		}
	}

	/// <summary>
	/// Widgets that were never greyed keep their colour.
	/// </summary>
	public static void Normal(GameObject go)
	{
		foreach (UIWidget widget in go.GetComponentsInChildren<UIWidget>(true))
		{
			Color c;
			if (_colors.TryGetValue(widget, out c))
			{
				widget.color = c;
				_colors.Remove(widget);
			}
		}
	}
}
