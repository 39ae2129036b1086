using System;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// The alliance's gifts keyed by gift id. onDataChanged carries the row that was added, changed
	/// or removed.
	/// </summary>
	public class AllianceGiftDB : KeyedDB<long, AllianceGiftData>
	{
		public event Action<AllianceGiftData> onDataChanged;

		public Dictionary<long, AllianceGiftData>.ValueCollection Values
		{
			get { return _datas.Values; }
		}

		protected override long KeyOf(object orgData)
		{
			return AllianceGiftData.GetGiftId(orgData);
		}

		protected override bool Decode(AllianceGiftData data, object orgData, long updateTime)
		{
			return data.Decode(orgData, updateTime);
		}

		protected override void OnChanged(long giftId, AllianceGiftData data)
		{
			if (onDataChanged != null)
				onDataChanged(data);
		}
	}
}
