using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// Month cards keyed by uid. Get never returns null: a player without a row has an expired card.
	/// onDataUpdated follows every change or removal.
	/// </summary>
	public class MonthCardDB
	{
		public event Action<long> onDataUpdated;

		Dictionary<long, MonthCardData> _datas = new Dictionary<long, MonthCardData>();

		public MonthCardData Get(long uid)
		{
			MonthCardData data;
			if (!_datas.TryGetValue(uid, out data))
			{
				data = new MonthCardData();
				data.uid = uid;
			}
			return data;
		}

		bool Update(object orgData, long updateTime)
		{
			long uid = MonthCardData.GetUid(orgData);
			if (uid == 0)
				return false;
			MonthCardData data;
			bool known = _datas.TryGetValue(uid, out data);
			if (!known)
				data = new MonthCardData();
			if (!data.Decode(orgData, updateTime))
				return false;
			if (!known)
				_datas.Add(uid, data);
			if (onDataUpdated != null)
				onDataUpdated(uid);
			return true;
		}

		public void UpdateDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
			{
				Update(orgDatas, updateTime);
				return;
			}
			for (int i = 0; i < list.Count; i++)
				Update(list[i], updateTime);
		}

		/// <summary>
		/// Each entry is a row holding "uid".
		/// </summary>
		public void RemoveDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
			{
				long uid = MonthCardData.GetUid(list[i]);
				MonthCardData data;
				if (!_datas.TryGetValue(uid, out data) || !data.CheckUpdateTime(updateTime))
					continue;
				_datas.Remove(uid);
				if (onDataUpdated != null)
					onDataUpdated(uid);
			}
		}
	}
}
