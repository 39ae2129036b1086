namespace DB
{
	/// <summary>
	/// Alliances keyed by alliance id; a removal is a row holding "alliance_id".
	/// </summary>
	public class AllianceDB : KeyedEventsDB<AllianceData>
	{
		protected override long KeyOf(object orgData)
		{
			return AllianceData.GetAllianceId(orgData);
		}

		protected override bool Decode(AllianceData data, object orgData, long updateTime)
		{
			return data.Decode(orgData, updateTime);
		}
	}
}
