/*
 * Add spawns a copy of m_SpiritPrefab under this object at its origin with unit scale, activates
 * it and hands the text to its SpiritDecrease component.
 */
using UnityEngine;

public class SpiritDecreaseController : MonoBehaviour {
	[SerializeField] private GameObject m_SpiritPrefab;

	public void Add(string spirit)
	{
		GameObject obj = Utils.DuplicateGOB(m_SpiritPrefab, transform);
		obj.SetActive(true);
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;

		SpiritDecrease script = obj.GetComponent<SpiritDecrease>();
		script.spirit = spirit;
	}
}
