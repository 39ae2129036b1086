using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// The alliance's gifts keyed by gift id. onDataChanged carries the row that was added, changed
	/// or removed.
	/// </summary>
	public class AllianceGiftDB
	{
		public event Action<AllianceGiftData> onDataChanged;

		Dictionary<long, AllianceGiftData> _datas = new Dictionary<long, AllianceGiftData>();

		public Dictionary<long, AllianceGiftData>.ValueCollection Values
		{
			get { return _datas.Values; }
		}

		bool Update(object orgData, long updateTime)
		{
			long giftId = AllianceGiftData.GetGiftId(orgData);
			if (giftId == 0)
				return false;
			AllianceGiftData data;
			bool known = _datas.TryGetValue(giftId, out data);
			if (!known)
				data = new AllianceGiftData();
			if (!data.Decode(orgData, updateTime))
				return false;
			if (!known)
				_datas.Add(giftId, data);
			if (onDataChanged != null)
				onDataChanged(data);
			return true;
		}

		public void UpdateDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
				Update(list[i], updateTime);
		}

		/// <summary>
		/// Each entry is a row holding "gift_id".
		/// </summary>
		public void RemoveDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
			{
				long giftId = AllianceGiftData.GetGiftId(list[i]);
				AllianceGiftData data;
				if (!_datas.TryGetValue(giftId, out data) || !data.CheckUpdateTime(updateTime))
					continue;
				_datas.Remove(giftId);
				if (onDataChanged != null)
					onDataChanged(data);
			}
		}
	}
}
