/*
 * Keeps one alliance's relations to other alliances, keyed by opp_alliance_id. The static methods
 * read each incoming row's alliance_id, look that alliance up in DBManager.inst.DB_Alliance and
 * hand the row to its container. Rows for alliances that are not loaded are dropped.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// One alliance's relations keyed by the other alliance's id. The static methods route rows to
	/// the alliance named by each row's alliance_id.
	/// </summary>
	public class AllianceDiplomacyContainer
	{
		public Dictionary<long, AllianceDiplomacyData> datas = new Dictionary<long, AllianceDiplomacyData>();

		public static void UpdateDatas(object orgData, long updateTime)
		{
			// A payload that is not an ArrayList is ignored without any error.
			ArrayList rows = orgData as ArrayList;
			if (rows == null)
				return;
			for (int i = 0; i < rows.Count; i++)
			{
				AllianceData alliance = DBManager.inst.DB_Alliance.Get(AllianceDiplomacyData.GetLong(rows[i], AllianceDiplomacyData.Params.ALLIANCE_ID));
				if (alliance != null)
					alliance.diplomacy.Update(rows[i], updateTime);
			}
		}

		public static void RemoveDatas(object orgData, long updateTime)
		{
			ArrayList rows = orgData as ArrayList;
			if (rows == null)
				return;
			for (int i = 0; i < rows.Count; i++)
			{
				AllianceData alliance = DBManager.inst.DB_Alliance.Get(AllianceDiplomacyData.GetLong(rows[i], AllianceDiplomacyData.Params.ALLIANCE_ID));
				if (alliance != null)
					alliance.diplomacy.Remove(AllianceDiplomacyData.GetLong(rows[i], AllianceDiplomacyData.Params.OPP_ALLIANCE_ID), updateTime);
			}
		}

		public AllianceDiplomacyData Get(long oppAllianceId)
		{
			AllianceDiplomacyData data;
			datas.TryGetValue(oppAllianceId, out data);
			return data;
		}

		/// <summary>
		/// An existing entry is decoded in place. A new entry is added only when its first Decode
		/// succeeds, so a rejected row leaves no empty record behind.
		/// </summary>
		bool Update(object orgData, long updateTime)
		{
			long oppId = AllianceDiplomacyData.GetLong(orgData, AllianceDiplomacyData.Params.OPP_ALLIANCE_ID);
			AllianceDiplomacyData data;
			if (datas.TryGetValue(oppId, out data))
				return data.Decode(orgData, updateTime);
			data = new AllianceDiplomacyData();
			if (!data.Decode(orgData, updateTime))
				return false;
			datas.Add(oppId, data);
			return true;
		}

		bool Remove(long oppAllianceId, long updateTime)
		{
			AllianceDiplomacyData data;
			// A removal also has to pass the entry's CheckUpdateTime; when the time is rejected,
			// the entry stays.
			if (!datas.TryGetValue(oppAllianceId, out data) || !data.CheckUpdateTime(updateTime))
				return false;
			datas.Remove(oppAllianceId);
			return true;
		}
	}
}
