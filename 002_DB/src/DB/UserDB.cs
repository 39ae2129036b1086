using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// Players keyed by uid. Created, updated and remove each raise their own event first and then
	/// onDataChanged; onDataRemoved follows once the row is gone.
	/// </summary>
	public class UserDB
	{
		public event Action<long> onDataChanged;
		public event Action<long> onDataCreate;
		public event Action<long> onDataUpdate;
		public event Action<long> onDataRemove;
		public event Action<long> onDataRemoved;

		Dictionary<long, UserData> _datas = new Dictionary<long, UserData>();

		void Publish_OnDataChanged(long uid)
		{
			if (onDataChanged != null)
				onDataChanged(uid);
		}

		void Publish_OnDataCreate(long uid)
		{
			if (onDataCreate != null)
				onDataCreate(uid);
			Publish_OnDataChanged(uid);
		}

		void Publish_OnDataUpdate(long uid)
		{
			if (onDataUpdate != null)
				onDataUpdate(uid);
			Publish_OnDataChanged(uid);
		}

		void Publish_OnDataRemove(long uid)
		{
			if (onDataRemove != null)
				onDataRemove(uid);
			Publish_OnDataChanged(uid);
		}

		void Publish_OnDataRemoved(long uid)
		{
			if (onDataRemoved != null)
				onDataRemoved(uid);
		}

		bool Update(object orgData, long updateTime)
		{
			long uid = UserData.GetUid(orgData);
			if (uid == 0)
				return false;
			UserData data;
			if (_datas.TryGetValue(uid, out data))
			{
				if (!data.Decode(orgData, updateTime))
					return false;
				Publish_OnDataUpdate(uid);
				return true;
			}
			data = new UserData();
			if (!data.Decode(orgData, updateTime))
				return false;
			_datas.Add(uid, data);
			Publish_OnDataCreate(uid);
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
				Update(orgDatas, updateTime);
				return;
			}
			for (int i = 0; i < list.Count; i++)
				Update(list[i], updateTime);
		}

		public UserData Get(long uid)
		{
			UserData data;
			_datas.TryGetValue(uid, out data);
			return data;
		}

		bool Remove(long uid, long updateTime)
		{
			UserData data;
			if (!_datas.TryGetValue(uid, out data) || !data.CheckUpdateTime(updateTime))
				return false;
			Publish_OnDataRemove(uid);
			_datas.Remove(uid);
			Publish_OnDataRemoved(uid);
			return true;
		}

		/// <summary>
		/// Each entry is a row holding "uid".
		/// </summary>
		public void RemoveDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
			{
				Remove(UserData.GetUid(orgDatas), updateTime);
				return;
			}
			for (int i = 0; i < list.Count; i++)
				Remove(UserData.GetUid(list[i]), updateTime);
		}
	}
}
