using System.Collections.Generic;

namespace March
{
	/// <summary>
	/// The missile systems of the kingdom map's marches (arrows, rocks), registered by name with
	/// the prefab of their missile.
	/// </summary>
	public class MissileSystemManager
	{
		private static MissileSystemManager _instance = null;

		public static MissileSystemManager Instance
		{
			get
			{
				if (_instance == null)
					_instance = new MissileSystemManager();
				return _instance;
			}
		}

		private Dictionary<string, MissileSystem> m_Systems = new Dictionary<string, MissileSystem>();

		/// <summary>
		/// A name already registered keeps its first system.
		/// </summary>
		public void RegisterMissileSystem(string name, string prefabPath)
		{
			if (!m_Systems.ContainsKey(name))
				m_Systems.Add(name, new MissileSystem(prefabPath));
		}

		/// <summary>
		/// Null for a name not registered.
		/// </summary>
		public MissileSystem GetMissileSystem(string name)
		{
			MissileSystem system = null;
			m_Systems.TryGetValue(name, out system);
			return system;
		}

		/// <summary>
		/// Removes every missile in flight; the systems stay registered.
		/// </summary>
		public void ClearAllMissiles()
		{
			foreach (MissileSystem system in m_Systems.Values)
				system.Clear();
		}

		/// <summary>
		/// Removes every missile and every system, so they must be registered again.
		/// </summary>
		public void UnloadAll()
		{
			foreach (MissileSystem system in m_Systems.Values)
				system.Clear();
			m_Systems.Clear();
		}
	}
}
