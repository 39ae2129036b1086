/*
 * Stores server rows unchanged, keyed by the long field named at construction. UpdateDatas adds or
 * replaces rows and RemoveDatas drops them by that key.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// Rows kept as the server sent them, keyed by one long field that each row holds.
	/// </summary>
	public class RawRowsDB
	{
		string _keyName;
		Dictionary<long, Hashtable> _datas = new Dictionary<long, Hashtable>();

		public RawRowsDB(string keyName)
		{
			_keyName = keyName;
		}

		public void UpdateDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
			{
				Hashtable row = list[i] as Hashtable;
				// The key starts at 0 and UpdateData reports only changes, so a row whose key is
				// missing or 0 is never stored or removed. A later row with the same key replaces
				// the earlier one.
				long key = 0;
				if (DatabaseTools.UpdateData(row, _keyName, ref key))
					_datas[key] = row;
			}
		}

		public void RemoveDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
			{
				long key = 0;
				if (DatabaseTools.UpdateData(list[i] as Hashtable, _keyName, ref key))
					_datas.Remove(key);
			}
		}
	}
}
