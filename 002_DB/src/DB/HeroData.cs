using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// The lord (hero) of a player, keyed by uid: level, experience, skill points, spirit with the
	/// time it is full again, and the equipment worn per slot ("equipments", a table of slot
	/// number to equipment id).
	/// </summary>
	public class HeroData : BaseData
	{
		public struct Params
		{
			public const string KEY = "user_hero";
			public const string UID = "uid";
			public const string LEVEL = "level";
			public const string XP = "xp";
			public const string SKILL_POINTS = "skill_points";
			public const string SPIRIT = "spirit";
			public const string SPIRIT_RECOVER_TIME = "spirit_recover_time";
			public const string EQUIPMENTS = "equipments";
		}

		/// <summary>
		/// Equipment id per slot; 0 for an empty slot.
		/// </summary>
		public class Equipments
		{
			Dictionary<int, int> _slots = new Dictionary<int, int>();

			public int GetSlotEquipID(int slot)
			{
				int id;
				_slots.TryGetValue(slot, out id);
				return id;
			}

			public bool Decode(object orgData)
			{
				Hashtable data = orgData as Hashtable;
				if (data == null)
					return false;
				_slots.Clear();
				foreach (DictionaryEntry entry in data)
				{
					int slot, id;
					if (int.TryParse(entry.Key.ToString(), out slot) && entry.Value != null && int.TryParse(entry.Value.ToString(), out id))
						_slots[slot] = id;
				}
				return true;
			}
		}

		public long uid;
		public int level;
		public long xp;
		public int skill_points;
		public int spirit;
		public int spirit_recover_time;
		public Equipments equipments = new Equipments();

		public bool Decode(object orgData, long updateTime)
		{
			Hashtable data;
			if (!CheckAndParseOrgData(orgData, out data) || !CheckAndResetUpdateTime(updateTime))
				return false;
			bool ret = false;
			ret |= DatabaseTools.UpdateData(data, Params.UID, ref uid);
			ret |= DatabaseTools.UpdateData(data, Params.LEVEL, ref level);
			ret |= DatabaseTools.UpdateData(data, Params.XP, ref xp);
			ret |= DatabaseTools.UpdateData(data, Params.SKILL_POINTS, ref skill_points);
			ret |= DatabaseTools.UpdateData(data, Params.SPIRIT, ref spirit);
			ret |= DatabaseTools.UpdateData(data, Params.SPIRIT_RECOVER_TIME, ref spirit_recover_time);
			ret |= equipments.Decode(data[Params.EQUIPMENTS]);
			return ret;
		}

		public static long GetUid(object orgData)
		{
			Hashtable data;
			long id = 0;
			if (CheckAndParseOrgData(orgData, out data))
				DatabaseTools.UpdateData(data, Params.UID, ref id);
			return id;
		}
	}
}
