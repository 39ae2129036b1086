using UnityEngine;

/// <summary>
/// Pulses the colour of the widgets under it: the multiplier falls from 1 to minValue and back
/// over duration seconds, then rests at exactly 1 for restTime seconds before the next pulse. The
/// widgets' own colours at Start are the full ones; their alpha is left to them.
/// </summary>
public class ColorMultiplier : MonoBehaviour
{
	public float minValue = 0.5f;

	public float duration = 1f;

	public float restTime = 1f;

	private UIWidget[] m_Widgets;

	private Color[] m_FullColors;

	private float m_StartTime;

	/// <summary>
	/// The multiplier now, from minValue to 1.
	/// </summary>
	public float currentValue
	{
		get;
		private set;
	} = 1f;

	private void Start()
	{
		m_Widgets = GetComponentsInChildren<UIWidget>(true);
		m_FullColors = new Color[m_Widgets.Length];
		for (int i = 0; i < m_Widgets.Length; i++)
		{
			m_FullColors[i] = m_Widgets[i].color;
		}
		m_StartTime = Time.time;
	}

	private void Update()
	{
		float t = Mathf.Repeat(Time.time - m_StartTime, duration + restTime);
		// Over the pulse, |2t/duration - 1| runs 1 -> 0 -> 1; the rest keeps 1.
		currentValue = t < duration ? Mathf.Lerp(minValue, 1f, Mathf.Abs(2f * t / duration - 1f)) : 1f;
		for (int i = 0; i < m_Widgets.Length; i++)
		{
			if (m_Widgets[i] == null)
			{
				continue;
			}
			Color full = m_FullColors[i];
			m_Widgets[i].color = new Color(full.r * currentValue, full.g * currentValue, full.b * currentValue, m_Widgets[i].color.a);
		}
	}
}
