// Stand-in for the Unity engine: SortingLayer, the names of the renderers' sorting layers and their ids.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// The project's layer list is not kept, so a name gets its id the first time it is asked for;
	/// "Default" is 0.
	/// </summary>
	public static class SortingLayer
	{
		static readonly List<string> names = new List<string> { "Default" };

		public static int NameToID(string name)
		{
			int id = names.IndexOf(name);
			if (id < 0)
			{
				names.Add(name);
				id = names.Count - 1;
			}
			return id;
		}

		public static string IDToName(int id)
		{
			return id >= 0 && id < names.Count ? names[id] : string.Empty;
		}
	}
}
