using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Copies of one template object, handed out by AddChild and taken back by Release. Released copies
/// wait inactive under the pool's root until AddChild reuses them; Clear destroys them.
/// </summary>
public class GameObjectPool
{
	private GameObject m_Template;

	private GameObject m_Root;

	private Stack<GameObject> m_Free = new Stack<GameObject>();

	/// <summary>
	/// Sets the template to copy and the object that holds released copies. The template itself is
	/// never handed out.
	/// </summary>
	public void Initialize(GameObject template, GameObject root)
	{
		m_Template = template;
		m_Root = root;
	}

	/// <summary>
	/// A released copy if there is one, otherwise a new copy of the template; either way placed
	/// under the parent at its origin with scale one, and active.
	/// </summary>
	public GameObject AddChild(GameObject parent)
	{
		GameObject go = null;
		while (go == null && m_Free.Count > 0)
		{
			go = m_Free.Pop();
		}
		if (go == null)
		{
			go = Object.Instantiate(m_Template) as GameObject;
			go.name = m_Template.name;
		}
		Transform t = go.transform;
		t.SetParent(parent.transform, false);
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.SetActive(true);
		return go;
	}

	/// <summary>
	/// Deactivates the copy and parks it under the root for the next AddChild. Releasing the same
	/// copy twice keeps it once.
	/// </summary>
	public void Release(GameObject go)
	{
		if (go == null || m_Free.Contains(go))
		{
			return;
		}
		go.SetActive(false);
		if (m_Root != null)
		{
			go.transform.SetParent(m_Root.transform, false);
		}
		m_Free.Push(go);
	}

	/// <summary>
	/// Destroys the released copies; copies still handed out stay where they are.
	/// </summary>
	public void Clear()
	{
		foreach (GameObject go in m_Free)
		{
			if (go != null)
			{
				Object.Destroy(go);
			}
		}
		m_Free.Clear();
	}
}
