using System.Collections;

namespace DB
{
	/// <summary>
	/// A map position the player saved, identified by its coordinate ("k", "x", "y") with a name,
	/// a type and its creation time. Encode writes the same keys the row is read from.
	/// </summary>
	public class Bookmark : BaseData
	{
		public struct Params
		{
			public const string KEY = "user_bookmark";
			public const string K = Coordinate.Params.LOCATION_K;
			public const string X = Coordinate.Params.LOCATION_X;
			public const string Y = Coordinate.Params.LOCATION_Y;
			public const string NAME = "name";
			public const string TYPE = "type";
			public const string CTIME = "ctime";
		}

		public enum Type
		{
			TYPE_ALLIANCE = 1,
			TYPE_ENEMY = 2,
			TYPE_LANDMARK = 3,
		}

		public Coordinate coordinate;
		public string markName = string.Empty;
		public int type = (int)Type.TYPE_ALLIANCE;
		public long ctime;

		public Hashtable Encode()
		{
			Hashtable data = new Hashtable();
			data[Params.K] = coordinate.K;
			data[Params.X] = coordinate.X;
			data[Params.Y] = coordinate.Y;
			data[Params.NAME] = markName;
			data[Params.TYPE] = type;
			return data;
		}

		public bool Decode(object orgData, long updateTime)
		{
			Hashtable data;
			if (!CheckAndParseOrgData(orgData, out data) || !CheckAndResetUpdateTime(updateTime))
				return false;
			bool ret = false;
			ret |= coordinate.Decode(data);
			ret |= DatabaseTools.UpdateData(data, Params.NAME, ref markName);
			ret |= DatabaseTools.UpdateData(data, Params.TYPE, ref type);
			ret |= DatabaseTools.UpdateData(data, Params.CTIME, ref ctime);
			return ret;
		}

		public static Coordinate GetCoordinate(object orgData)
		{
			Coordinate location = new Coordinate();
			location.Decode(orgData);
			return location;
		}
	}
}
