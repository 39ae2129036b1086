using System;

namespace DB
{
	/// <summary>
	/// Month cards keyed by uid. Get never returns null: a player without a row has an expired card.
	/// onDataUpdated follows every change or removal.
	/// </summary>
	public class MonthCardDB : KeyedDB<long, MonthCardData>
	{
		public event Action<long> onDataUpdated;

		public override MonthCardData Get(long uid)
		{
			MonthCardData data = base.Get(uid);
			if (data == null)
			{
				data = new MonthCardData();
				data.uid = uid;
			}
			return data;
		}

		protected override long KeyOf(object orgData)
		{
			return MonthCardData.GetUid(orgData);
		}

		protected override bool Decode(MonthCardData data, object orgData, long updateTime)
		{
			return data.Decode(orgData, updateTime);
		}

		protected override void OnChanged(long uid, MonthCardData data)
		{
			if (onDataUpdated != null)
				onDataUpdated(uid);
		}
	}
}
