using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// A table of rows keyed by TKey, filled from the server's "set" and "del" payloads. A set row
	/// without its key is ignored; a known row decodes the payload over itself, an unknown one is
	/// decoded into a new row that is kept only if Decode takes it. A removal at a time that the
	/// row's CheckUpdateTime refuses is ignored. A table tells its listeners from OnSet (after the row is kept),
	/// OnRemoving (the row still in the table) and OnRemoved (the row gone), or OnChanged for both.
	/// </summary>
	public abstract class KeyedDB<TKey, TData> where TData : BaseData, new()
	{
		protected Dictionary<TKey, TData> _datas = new Dictionary<TKey, TData>();

		/// <summary>
		/// The key as the row holds it; the default value when the row holds none.
		/// </summary>
		protected abstract TKey KeyOf(object orgData);

		/// <summary>
		/// False when the row takes nothing from the payload, and then no event follows.
		/// </summary>
		protected abstract bool Decode(TData data, object orgData, long updateTime);

		protected virtual bool IsKey(TKey key)
		{
			return !EqualityComparer<TKey>.Default.Equals(key, default(TKey));
		}

		/// <summary>
		/// By default a kept row and a removed one are both told through OnChanged.
		/// </summary>
		protected virtual void OnSet(TKey key, TData data, bool created)
		{
			OnChanged(key, data);
		}

		protected virtual void OnRemoving(TKey key, TData data)
		{
		}

		protected virtual void OnRemoved(TKey key, TData data)
		{
			OnChanged(key, data);
		}

		protected virtual void OnChanged(TKey key, TData data)
		{
		}

		public virtual TData Get(TKey key)
		{
			TData data;
			_datas.TryGetValue(key, out data);
			return data;
		}

		protected virtual bool UpdateRow(object orgData, long updateTime)
		{
			TKey key = KeyOf(orgData);
			if (!IsKey(key))
				return false;
			TData data;
			bool known = _datas.TryGetValue(key, out data);
			if (!known)
				data = new TData();
			if (!Decode(data, orgData, updateTime))
				return false;
			if (!known)
				_datas.Add(key, data);
			OnSet(key, data, !known);
			return true;
		}

		protected bool RemoveRow(TKey key, long updateTime)
		{
			TData data;
			if (!_datas.TryGetValue(key, out data) || !data.CheckUpdateTime(updateTime))
				return false;
			OnRemoving(key, data);
			_datas.Remove(key);
			OnRemoved(key, data);
			return true;
		}

		/// <summary>
		/// Takes one row or a list of rows.
		/// </summary>
		public void UpdateDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
			{
				UpdateRow(orgDatas, updateTime);
				return;
			}
			for (int i = 0; i < list.Count; i++)
				UpdateRow(list[i], updateTime);
		}

		/// <summary>
		/// Takes one row or a list of rows, each holding the key of the row to drop.
		/// </summary>
		public void RemoveDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
			{
				RemoveRow(KeyOf(orgDatas), updateTime);
				return;
			}
			for (int i = 0; i < list.Count; i++)
				RemoveRow(KeyOf(list[i]), updateTime);
		}
	}
}
