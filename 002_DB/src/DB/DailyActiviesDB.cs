using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// The daily-activity reward chests of the player: a list of rows of "chest_id" and "status",
	/// where status 1 means the score reached the chest and it waits to be opened.
	/// </summary>
	public class DailyActiviesDB
	{
		public struct Params
		{
			public const string KEY = "daily_quest";
			public const string CHEST_ID = "chest_id";
			public const string STATUS = "status";
		}

		public const int STATUS_READY = 1;

		Dictionary<int, int> _chestStatus = new Dictionary<int, int>();

		public void UpdateDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
			{
				Hashtable row = list[i] as Hashtable;
				int chestId = 0;
				if (!DatabaseTools.UpdateData(row, Params.CHEST_ID, ref chestId))
					continue;
				int status = 0;
				_chestStatus.TryGetValue(chestId, out status);
				DatabaseTools.UpdateData(row, Params.STATUS, ref status);
				_chestStatus[chestId] = status;
			}
		}

		/// <summary>
		/// The chest's status, 0 for a chest the server has not named.
		/// </summary>
		public int GetStatus(int chestId)
		{
			int status = 0;
			_chestStatus.TryGetValue(chestId, out status);
			return status;
		}

		public bool HadReadyOpenChest()
		{
			foreach (int status in _chestStatus.Values)
			{
				if (status == STATUS_READY)
					return true;
			}
			return false;
		}
	}
}
