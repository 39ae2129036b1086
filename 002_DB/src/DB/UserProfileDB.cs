using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// Player profiles as rows keyed by "uid"; a row is kept as the server sent it.
	/// </summary>
	public class UserProfileDB
	{
		public struct Params
		{
			public const string KEY = "user_profile";
			public const string UID = "uid";
		}

		Dictionary<long, Hashtable> _datas = new Dictionary<long, Hashtable>();

		public void UpdateDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
			{
				Hashtable row = list[i] as Hashtable;
				long uid = 0;
				if (DatabaseTools.UpdateData(row, Params.UID, ref uid))
					_datas[uid] = row;
			}
		}
	}
}
