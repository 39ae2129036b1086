using System.Collections;

namespace DB
{
	/// <summary>
	/// Composite key of an alliance job (trade, help): alliance id, user id and job id. A value
	/// type, so a stored copy does not follow later decodes into the same variable.
	/// </summary>
	public struct AllianceJobID
	{
		public struct Params
		{
			public const string ALLIANCE_ID = "alliance_id";
			public const string UID = "uid";
			public const string JOB_ID = "job_id";
		}

		public long allianceId;
		public long uid;
		public long jobId;

		public void Set(long allianceId, long uid, long jobId)
		{
			this.allianceId = allianceId;
			this.uid = uid;
			this.jobId = jobId;
		}

		/// <summary>
		/// Only the ids present in the row change; returns true when one did.
		/// </summary>
		public bool Decode(object orgData)
		{
			Hashtable data = orgData as Hashtable;
			if (data == null)
				return false;
			bool ret = false;
			ret |= DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref allianceId);
			ret |= DatabaseTools.UpdateData(data, Params.UID, ref uid);
			ret |= DatabaseTools.UpdateData(data, Params.JOB_ID, ref jobId);
			return ret;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is AllianceJobID))
				return false;
			AllianceJobID other = (AllianceJobID)obj;
			return other.allianceId == allianceId && other.uid == uid && other.jobId == jobId;
		}

		public override int GetHashCode()
		{
			return allianceId.GetHashCode() ^ (uid.GetHashCode() * 31) ^ (jobId.GetHashCode() * 17);
		}

		public override string ToString()
		{
			return string.Format("alliance {0} uid {1} job {2}", allianceId, uid, jobId);
		}
	}
}
