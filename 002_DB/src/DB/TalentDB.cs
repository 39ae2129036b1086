using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// The player's talents as rows keyed by "talent_id"; a row is kept as the server sent it.
	/// </summary>
	public class TalentDB
	{
		public struct Params
		{
			public const string KEY = "user_talent";
			public const string TALENT_ID = "talent_id";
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
				long talentId = 0;
				if (DatabaseTools.UpdateData(row, Params.TALENT_ID, ref talentId))
					_datas[talentId] = row;
			}
		}

		public void RemoveDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
			{
				long talentId = 0;
				if (DatabaseTools.UpdateData(list[i] as Hashtable, Params.TALENT_ID, ref talentId))
					_datas.Remove(talentId);
			}
		}
	}
}
