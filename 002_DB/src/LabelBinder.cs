using UnityEngine;

/// <summary>
/// Sets a group of labels at once: the i-th value goes to the i-th label, as text. Labels without a
/// value keep their text.
/// </summary>
public class LabelBinder : MonoBehaviour
{
	public UILabel[] labels;

	public void SetLabels(params object[] values)
	{
		int count = Mathf.Min(labels.Length, values.Length);
		for (int i = 0; i < count; i++)
		{
			labels[i].text = values[i] == null ? string.Empty : values[i].ToString();
		}
	}
}
