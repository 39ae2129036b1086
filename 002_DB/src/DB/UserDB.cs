using System;

namespace DB
{
	/// <summary>
	/// Players keyed by uid; onDataRemoved follows once a row is gone.
	/// </summary>
	public class UserDB : KeyedEventsDB<UserData>
	{
		public event Action<long> onDataRemoved;

		protected override long KeyOf(object orgData)
		{
			return UserData.GetUid(orgData);
		}

		protected override bool Decode(UserData data, object orgData, long updateTime)
		{
			return data.Decode(orgData, updateTime);
		}

		protected override void OnRemoved(long uid, UserData data)
		{
			if (onDataRemoved != null)
				onDataRemoved(uid);
		}
	}
}
