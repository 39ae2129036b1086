using UnityEngine;

/// <summary>
/// One resource on the public HUD: its icon and amount. A gain floats "+amount" up from where it
/// came and fades; PlayAnimation pulses the icon as something arrives.
/// </summary>
public class HUDResource : MonoBehaviour
{
	private const float IncreaseTime = 1f;
	private const float IncreaseRise = 60f;

	public UISprite mResouceIcon;
	public UILabel mValue;

	public void SetLevels(long amount, long max)
	{
		mValue.text = Utils.FormatShortThousands(amount);
	}

	public void PlayIncreaseAnimaition(Transform parent, Vector3 offset, long value)
	{
		GameObject go = new GameObject("Increase");
		go.transform.parent = parent;
		go.transform.localPosition = offset;
		go.transform.localScale = Vector3.one;
		UILabel label = go.AddComponent<UILabel>();
		label.text = "+" + Utils.FormatThousands(value.ToString());
		TweenPosition.Begin(go, IncreaseTime, offset + new Vector3(0f, IncreaseRise, 0f));
		TweenAlpha.Begin(go, IncreaseTime, 0f);
		Destroy(go, IncreaseTime);
	}

	public void PlayAnimation()
	{
		mResouceIcon.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
		TweenScale.Begin(mResouceIcon.gameObject, 0.3f, Vector3.one);
	}
}
