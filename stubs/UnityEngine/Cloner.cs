// Stand-in for the Unity engine: Instantiate. Clones a hierarchy with its components and copies their
// serialized fields (public, or [SerializeField]); references inside the hierarchy point at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static Transform TransformOf(Object o)
		{
			return o is GameObject go ? go.transform : o is Component c ? c.transform : null;
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			if (fieldCache.TryGetValue(type, out FieldInfo[] cached))
				return cached;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false))
						continue;
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
						list.Add(f);
				}
			}
			cached = list.ToArray();
			fieldCache[type] = cached;
			return cached;
		}

		internal static Object Clone(Object original, Transform parent)
		{
			if (original is GameObject || original is Component)
			{
				Transform src = TransformOf(original);
				Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
				GameObject copy = CopyTree(src, map);
				copy.name = src.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map.ToArray())
				{
					if (pair.Key is Component from && !(from is Transform))
						CopyFields(from, (Component)pair.Value, map);
				}
				GameObject.SetRoot(copy, true);
				copy.transform.SetParent(parent, false);
				foreach (Transform t in copy.transform.SelfAndDescendants().ToArray())
				{
					foreach (Component c in t.gameObject.components.ToArray())
						PlayerLoop.ComponentAdded(c);
				}
				return map[original];
			}
			Object plain = (Object)Activator.CreateInstance(original.GetType(), true);
			foreach (FieldInfo f in SerializedFields(original.GetType()))
				f.SetValue(plain, f.GetValue(original));
			plain.name = original.name + "(Clone)";
			return plain;
		}

		static GameObject CopyTree(Transform src, Dictionary<Object, Object> map)
		{
			GameObject srcGo = src.gameObject;
			GameObject go = new GameObject(srcGo.name, true);
			go.isAsset = false;
			go.layer = srcGo.layer;
			go.tag = srcGo.tag;
			if (!srcGo.activeSelf)
				go.SetActive(false);
			// The original's local position, rotation and scale are copied even for the root, so a
			// clone made with no parent from an object under a moved parent lands in a different
			// place; Unity's Instantiate without a parent keeps the original's world position and
			// rotation.
			go.transform.localPosition = src.localPosition;
			go.transform.localRotation = src.localRotation;
			go.transform.localScale = src.localScale;
			map[srcGo] = go;
			map[src] = go.transform;
			foreach (Component c in srcGo.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.gameObject = go;
				go.components.Add(nc);
				map[c] = nc;
			}
			foreach (Transform child in src.children)
			{
				GameObject cc = CopyTree(child, map);
				cc.transform.SetParent(go.transform, false);
			}
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour fb)
				((Behaviour)to).SetEnabledSilently(fb.enabled);
			foreach (FieldInfo f in SerializedFields(from.GetType()))
				f.SetValue(to, Remap(f.GetValue(from), map));
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o)
				return map.TryGetValue(o, out Object n) ? n : o;
			if (value is Array arr)
			{
				Array copy = (Array)arr.Clone();
				for (int i = 0; i < copy.Length; i++)
					copy.SetValue(Remap(arr.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					copy.Add(Remap(item, map));
				return copy;
			}
			// A [Serializable] class is copied by value, as Unity serializes it (e.g. NGUI's EventDelegate),
			// down to Unity's depth limit of 10.
			Type type = value == null ? null : value.GetType();
			if (type != null && type.IsClass && !(value is string) && !(value is Delegate) && type.IsDefined(typeof(SerializableAttribute), false) && depth < 10)
			{
				object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(type, true)
					: System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				depth++;
				try
				{
					foreach (FieldInfo f in SerializedFields(type))
						f.SetValue(copy, Remap(f.GetValue(value), map));
				}
				finally
				{
					depth--;
				}
				return copy;
			}
			// Any other value is shared as it stands: a delegate, a dictionary or a class without
			// [Serializable] is copied by reference, whereas Unity does not serialize these and
			// leaves the clone's field as its constructor set it.
			return value;
		}

		static int depth;
	}
}
