namespace DB
{
	/// <summary>
	/// A span of server time in seconds. oneOverTimeDuration turns elapsed seconds into a 0..1
	/// progress value (0 when the span is empty).
	/// </summary>
	public struct TimeDurationInfo
	{
		public int startTime;
		public int endTime;
		public int duration;
		public float oneOverTimeDuration;

		/// <summary>
		/// Reads the start and end times; a missing or unparsable one keeps its value. Returns true
		/// when either changed.
		/// </summary>
		public bool Decode(object inStartTime, object inEndTime)
		{
			bool ret = false;
			int value;
			if (inStartTime != null && int.TryParse(inStartTime.ToString(), out value) && value != startTime)
			{
				startTime = value;
				ret = true;
			}
			if (inEndTime != null && int.TryParse(inEndTime.ToString(), out value) && value != endTime)
			{
				endTime = value;
				ret = true;
			}
			duration = endTime - startTime;
			oneOverTimeDuration = duration > 0 ? 1f / duration : 0f;
			return ret;
		}
	}
}
