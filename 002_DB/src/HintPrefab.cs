using UnityEngine;

/// <summary>
/// The pointing hand that leads the player to a building, a plot or a button. Its mode picks which
/// of its looks shows; Para carries what the hint points at (a button counted from the end of a
/// circle, a building type); Dispose takes it off its target.
/// </summary>
public class HintPrefab : MonoBehaviour
{
	[Tooltip("Seconds the city camera takes to glide to the hinted object")]
	public float focusTime = 0.5f;

	[Tooltip("One look for each mode")]
	public GameObject[] modes;

	public object Para;

	public void Init(int mode)
	{
		gameObject.SetActive(true);
		transform.localPosition = Vector3.zero;
		for (int i = 0; i < modes.Length; i++)
		{
			modes[i].SetActive(i == mode);
		}
	}

	public void Dispose()
	{
		Para = null;
		transform.parent = null;
		gameObject.SetActive(false);
	}
}
