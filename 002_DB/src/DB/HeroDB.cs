namespace DB
{
	/// <summary>
	/// Lords (heroes) keyed by their player uid.
	/// </summary>
	public class HeroDB : KeyedEventsDB<HeroData>
	{
		protected override long KeyOf(object orgData)
		{
			return HeroData.GetUid(orgData);
		}

		protected override bool Decode(HeroData data, object orgData, long updateTime)
		{
			return data.Decode(orgData, updateTime);
		}
	}
}
