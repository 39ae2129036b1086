using System.Collections;
using UnityEngine;

/// <summary>
/// The dragon egg in the dragon lair. It grows through stages 0 (just laid) to stepnum (ready to
/// hatch), one child object a stage, with only the current stage's object shown, and plays an effect
/// while it hatches.
/// </summary>
public class DragonEgg : MonoBehaviour
{
	public GameObject[] stages;
	public GameObject effect;
	/// <summary>
	/// The last stage.
	/// </summary>
	public int stepnum = 4;
	/// <summary>
	/// How long PlayState shows each stage.
	/// </summary>
	public float stepSeconds = 0.25f;

	/// <summary>
	/// Shows the stages from one to the other in turn, stepSeconds each.
	/// </summary>
	public IEnumerator PlayState(int from, int to)
	{
		for (int i = from; i <= to; i++)
		{
			SetState(i);
			yield return new WaitForSeconds(stepSeconds);
		}
	}

	/// <summary>
	/// Shows the stage of a hatching that has leftTime of totalTime seconds to go: the share done,
	/// in whole stages. For example, 4 stages with 30 of 100 seconds left shows stage 2.
	/// </summary>
	public void UpdateStates(int leftTime, int totalTime)
	{
		int stage = stepnum;
		if (totalTime > 0)
		{
			stage = Mathf.Clamp((totalTime - leftTime) * stepnum / totalTime, 0, stepnum);
		}
		SetState(stage);
	}

	public void DisposeEffect()
	{
		if (effect != null)
		{
			Destroy(effect);
			effect = null;
		}
	}

	private void SetState(int stage)
	{
		for (int i = 0; i < stages.Length; i++)
		{
			stages[i].SetActive(i == stage);
		}
	}
}
