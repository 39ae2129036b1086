using System.Collections.Generic;
using UnityEngine;

namespace March
{
	/// <summary>
	/// Fires one kind of missile: each shot is a copy of the missile prefab that flies from the
	/// shooter to the target in FLIGHT_TIME seconds and is then removed. Shots are kept by the
	/// shooter's id, so Stop removes one shooter's missiles.
	/// </summary>
	public class MissileSystem
	{
		public const float FLIGHT_TIME = 0.5f;

		private class Missile
		{
			public int id;
			public GameObject go;
			public Vector3 start;
			public Vector3 end;
			public float startTime;
		}

		private string m_PrefabPath;
		private List<Missile> m_Missiles = new List<Missile>();
		private bool m_Updating = false;

		public MissileSystem(string prefabPath)
		{
			m_PrefabPath = prefabPath;
		}

		/// <summary>
		/// Nothing flies if the prefab does not load.
		/// </summary>
		public void Shoot(Vector3 startPos, Vector3 endPos, int id = 0)
		{
			GameObject prefab = AssetManager.Instance.HandyLoad(m_PrefabPath, null) as GameObject;
			if (prefab == null)
				return;
			Missile missile = new Missile();
			missile.id = id;
			missile.start = startPos;
			missile.end = endPos;
			missile.startTime = Time.time;
			missile.go = Object.Instantiate(prefab) as GameObject;
			missile.go.transform.position = startPos;
			missile.go.transform.LookAt(endPos);
			m_Missiles.Add(missile);
			if (!m_Updating)
			{
				m_Updating = true;
				Oscillator.Instance.updateEvent += OnUpdate;
			}
		}

		public void Stop(int id = 0)
		{
			for (int i = m_Missiles.Count - 1; i >= 0; --i)
			{
				if (m_Missiles[i].id == id)
					Remove(i);
			}
		}

		public void Clear()
		{
			for (int i = m_Missiles.Count - 1; i >= 0; --i)
				Remove(i);
		}

		/// <summary>
		/// Moves each missile along its line by the time since its shot; a missile that has arrived
		/// is removed. The update stops once none is left.
		/// </summary>
		private void OnUpdate(double serverTime)
		{
			for (int i = m_Missiles.Count - 1; i >= 0; --i)
			{
				Missile missile = m_Missiles[i];
				float t = (Time.time - missile.startTime) / FLIGHT_TIME;
				if (t >= 1f || missile.go == null)
					Remove(i);
				else
					missile.go.transform.position = Vector3.Lerp(missile.start, missile.end, t);
			}
		}

		private void Remove(int index)
		{
			Missile missile = m_Missiles[index];
			m_Missiles.RemoveAt(index);
			if (missile.go != null)
				Object.Destroy(missile.go);
			if (m_Missiles.Count == 0 && m_Updating)
			{
				m_Updating = false;
				Oscillator.Instance.updateEvent -= OnUpdate;
			}
		}
	}
}
