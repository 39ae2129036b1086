using System;

namespace DB
{
	/// <summary>
	/// A table keyed by a long id whose events carry that id. A new row raises onDataCreate, a
	/// changed one onDataUpdate, a row about to go onDataRemove (still readable through Get); each
	/// then raises onDataChanged.
	/// </summary>
	public abstract class KeyedEventsDB<TData> : KeyedDB<long, TData> where TData : BaseData, new()
	{
		public event Action<long> onDataChanged;
		public event Action<long> onDataCreate;
		public event Action<long> onDataUpdate;
		public event Action<long> onDataRemove;

		static void Publish(Action<long> handlers, long id)
		{
			if (handlers != null)
				handlers(id);
		}

		protected override void OnSet(long id, TData data, bool created)
		{
			Publish(created ? onDataCreate : onDataUpdate, id);
			Publish(onDataChanged, id);
		}

		protected override void OnRemoving(long id, TData data)
		{
			Publish(onDataRemove, id);
			Publish(onDataChanged, id);
		}
	}
}
