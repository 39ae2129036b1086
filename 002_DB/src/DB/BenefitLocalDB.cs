using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace DB
{
	/// <summary>
	/// Benefits of the current player by property id. The user table ("user_benefit") is a table of
	/// property id to a table of source to value, e.g. {"prop_march_speed_percent": {"research":
	/// 0.1}}; the alliance table ("alliance_benefit") is a table of property id to value, kept as
	/// the "alliance" source. A removal lists property ids. Get never returns null.
	/// </summary>
	public class BenefitLocalDB
	{
		public event Action<string> onDataChanged;

		Dictionary<string, BenefitInfo> _datas = new Dictionary<string, BenefitInfo>();

		void Publish_OnDataChanged(string id)
		{
			if (onDataChanged != null)
				onDataChanged(id);
		}

		public BenefitInfo Get(string id)
		{
			BenefitInfo info;
			if (!_datas.TryGetValue(id, out info))
			{
				info = new BenefitInfo(id);
				_datas.Add(id, info);
			}
			return info;
		}

		/// <summary>
		/// Turns a numeric property id into its long id; a long id is returned as it is.
		/// </summary>
		public string GetLongID(string key)
		{
			int internalId;
			if (int.TryParse(key, out internalId))
				return ConfigManager.inst.DB_Properties[internalId].ID;
			return key;
		}

		public void UpdateDatas(object orgDatas, long updateTime, bool isAlliance)
		{
			Hashtable data = orgDatas as Hashtable;
			if (data == null)
				return;
			foreach (DictionaryEntry entry in data)
			{
				string id = entry.Key.ToString();
				BenefitInfo info = Get(id);
				bool changed = false;
				if (isAlliance)
				{
					changed = info.SetPart(BenefitInfo.SOURCE_ALLIANCE, ParseValue(entry.Value));
				}
				else
				{
					Hashtable sources = entry.Value as Hashtable;
					if (sources == null)
						continue;
					foreach (DictionaryEntry source in sources)
						changed |= info.SetPart(source.Key.ToString(), ParseValue(source.Value));
				}
				if (changed)
					Publish_OnDataChanged(id);
			}
		}

		/// <summary>
		/// Drops the listed property ids, all sources.
		/// </summary>
		public void RemoveDatas(object orgDatas, long updateTime)
		{
			ArrayList ids = orgDatas as ArrayList;
			if (ids == null)
				return;
			for (int i = 0; i < ids.Count; i++)
			{
				string id = ids[i] == null ? null : ids[i].ToString();
				if (id != null && _datas.Remove(id))
					Publish_OnDataChanged(id);
			}
		}

		/// <summary>
		/// Zeroes the alliance source of every benefit; the player's own sources stay.
		/// </summary>
		public void ClearAllianceData()
		{
			foreach (BenefitInfo info in _datas.Values)
			{
				if (info.SetPart(BenefitInfo.SOURCE_ALLIANCE, 0))
					Publish_OnDataChanged(info.id);
			}
		}

		static float ParseValue(object value)
		{
			float result = 0;
			if (value != null)
				float.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
			return result;
		}
	}
}
