using UnityEngine;

/// <summary>
/// Makes an object's widgets blink: once (fading out and back in) or in a loop until the
/// component is removed, when they are left fully shown.
/// </summary>
public class Twinkler : MonoBehaviour
{
	public enum Mode
	{
		ONCE,
		LOOP,
	}

	[Tooltip("Seconds of one blink")]
	public float period = 1f;

	private Mode _mode;
	private float _time = -1f;

	public void Twinkle(Mode mode)
	{
		_mode = mode;
		_time = 0f;
	}

	void Update()
	{
		if (_time < 0f)
		{
			return;
		}
		_time += Time.deltaTime;
		if (_mode == Mode.ONCE && _time >= period)
		{
			_time = -1f;
			SetAlpha(1f);
			return;
		}
		float phase = (_time % period) / period;
		SetAlpha(Mathf.Abs(Mathf.Cos(phase * Mathf.PI)));
	}

	void OnDestroy()
	{
		SetAlpha(1f);
	}

	private void SetAlpha(float alpha)
	{
		foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
		{
			Color c = widget.color;
			c.a = alpha;
			widget.color = c;
		}
	}
}
