using System;
using System.Collections.Generic;

/// <summary>
/// Keeps up to a fixed number of loaded objects by name (bundles, audio clips). When a new one
/// would go past the limit, the one used least often leaves first (the older of equals), handed to
/// the eviction callback if there is one.
/// </summary>
public class FrequencyCache<T>
{
	private class Entry
	{
		public T value;

		public int uses;

		public long added;
	}

	private int m_Capacity;

	private Action<T> m_OnEvict;

	private long m_Added;

	private Dictionary<string, Entry> m_Entries = new Dictionary<string, Entry>();

	public FrequencyCache(int capacity, Action<T> onEvict)
	{
		m_Capacity = capacity;
		m_OnEvict = onEvict;
	}

	/// <summary>
	/// A hit counts as a use of the object.
	/// </summary>
	public bool TryGetObject(string name, out T value)
	{
		Entry entry;
		if (m_Entries.TryGetValue(name, out entry))
		{
			entry.uses++;
			value = entry.value;
			return true;
		}
		value = default(T);
		return false;
	}

	/// <summary>
	/// Adding a name already kept replaces its object and keeps its count of uses.
	/// </summary>
	public void AddObject(string name, T value)
	{
		Entry entry;
		if (m_Entries.TryGetValue(name, out entry))
		{
			entry.value = value;
			return;
		}
		if (m_Entries.Count >= m_Capacity)
		{
			Evict();
		}
		entry = new Entry();
		entry.value = value;
		entry.uses = 1;
		entry.added = m_Added++;
		m_Entries.Add(name, entry);
	}

	private void Evict()
	{
		string victim = null;
		Entry least = null;
		foreach (KeyValuePair<string, Entry> pair in m_Entries)
		{
			if (least == null || pair.Value.uses < least.uses || (pair.Value.uses == least.uses && pair.Value.added < least.added))
			{
				victim = pair.Key;
				least = pair.Value;
			}
		}
		if (victim == null)
		{
			return;
		}
		m_Entries.Remove(victim);
		if (m_OnEvict != null)
		{
			m_OnEvict(least.value);
		}
	}
}
