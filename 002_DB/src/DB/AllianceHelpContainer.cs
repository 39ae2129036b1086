using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// Help requests of one alliance keyed by AllianceJobID. The static methods route rows to the
	/// alliance named by each row's alliance_id; rows of an alliance not in the table are dropped.
	/// </summary>
	public class AllianceHelpContainer
	{
		public Dictionary<AllianceJobID, AllianceHelpData> datas = new Dictionary<AllianceJobID, AllianceHelpData>();

		public static void UpdateDatas(object orgData, long updateTime)
		{
			ArrayList rows = orgData as ArrayList;
			if (rows == null)
				return;
			for (int i = 0; i < rows.Count; i++)
			{
				AllianceJobID id = new AllianceJobID();
				id.Decode(rows[i]);
				AllianceData alliance = DBManager.inst.DB_Alliance.Get(id.allianceId);
				if (alliance != null)
					alliance.helps.Update(id, rows[i], updateTime);
			}
		}

		public static void RemoveDatas(object orgData, long updateTime)
		{
			ArrayList rows = orgData as ArrayList;
			if (rows == null)
				return;
			for (int i = 0; i < rows.Count; i++)
			{
				AllianceJobID id = new AllianceJobID();
				id.Decode(rows[i]);
				AllianceData alliance = DBManager.inst.DB_Alliance.Get(id.allianceId);
				if (alliance != null)
					alliance.helps.Remove(id, updateTime);
			}
		}

		public AllianceHelpData Get(long allianceId, long uid, long jobId)
		{
			AllianceJobID id = new AllianceJobID();
			id.Set(allianceId, uid, jobId);
			AllianceHelpData data;
			datas.TryGetValue(id, out data);
			return data;
		}

		/// <summary>
		/// Requests of other members that the current player has not helped yet and that still take
		/// help.
		/// </summary>
		public int GetValidHelpCount()
		{
			int count = 0;
			foreach (AllianceHelpData data in datas.Values)
			{
				if (data.identifier.uid != PlayerData.inst.uid && data.helpAvailable > 0 && !data.FindMyLog(PlayerData.inst.uid))
					count++;
			}
			return count;
		}

		bool Update(AllianceJobID id, object orgData, long updateTime)
		{
			AllianceHelpData data;
			if (datas.TryGetValue(id, out data))
				return data.Decode(orgData, updateTime);
			data = new AllianceHelpData();
			if (!data.Decode(orgData, updateTime))
				return false;
			datas.Add(id, data);
			return true;
		}

		bool Remove(AllianceJobID id, long updateTime)
		{
			AllianceHelpData data;
			if (!datas.TryGetValue(id, out data) || !data.CheckUpdateTime(updateTime))
				return false;
			datas.Remove(id);
			return true;
		}
	}
}
