using System.Collections;

namespace DB
{
	/// <summary>
	/// One help request of an alliance member's job. trace describes the job (its "event_type" and
	/// the job's own fields); log lists the uids that already helped.
	/// </summary>
	public class AllianceHelpData : BaseData
	{
		public struct Params
		{
			public const string KEY = "alliance_help";
			public const string TRACE = "trace";
			public const string HELP_AVAILABLE = "help_available";
			public const string LOG = "log";
		}

		public AllianceJobID identifier;
		public Hashtable trace;
		public int helpAvailable;
		ArrayList _log = new ArrayList();

		public bool Decode(object orgData, long updateTime)
		{
			Hashtable data;
			if (!CheckAndParseOrgData(orgData, out data) || !CheckAndResetUpdateTime(updateTime))
				return false;
			bool ret = false;
			ret |= identifier.Decode(data);
			ret |= DatabaseTools.UpdateData(data, Params.TRACE, ref trace);
			ret |= DatabaseTools.UpdateData(data, Params.HELP_AVAILABLE, ref helpAvailable);
			ret |= DatabaseTools.UpdateData(data, Params.LOG, ref _log);
			return ret;
		}

		public int GetLogCount()
		{
			return _log.Count;
		}

		public bool FindMyLog(long uid)
		{
			for (int i = 0; i < _log.Count; i++)
			{
				if (_log[i] != null && _log[i].ToString() == uid.ToString())
					return true;
			}
			return false;
		}
	}
}
