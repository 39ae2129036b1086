using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// One benefit (a property such as "prop_march_speed_percent") split by the source that grants
	/// it: building, hero, research, vip, equipment, alliance and any other source the server names.
	/// total is the sum of all sources.
	/// </summary>
	public class BenefitInfo
	{
		public const string SOURCE_BUILDING = "building";
		public const string SOURCE_HERO = "hero";
		public const string SOURCE_RESEARCH = "research";
		public const string SOURCE_VIP = "vip";
		public const string SOURCE_EQUIPMENT = "equipment";
		public const string SOURCE_ALLIANCE = "alliance";

		public class Part
		{
			public float value;
		}

		public string id;
		Dictionary<string, Part> _parts = new Dictionary<string, Part>();

		public BenefitInfo(string id)
		{
			this.id = id;
		}

		public Part building { get { return GetPart(SOURCE_BUILDING); } }
		public Part hero { get { return GetPart(SOURCE_HERO); } }
		public Part research { get { return GetPart(SOURCE_RESEARCH); } }
		public Part vip { get { return GetPart(SOURCE_VIP); } }
		public Part equipment { get { return GetPart(SOURCE_EQUIPMENT); } }
		public Part alliance { get { return GetPart(SOURCE_ALLIANCE); } }

		public float total
		{
			get
			{
				float sum = 0;
				foreach (Part part in _parts.Values)
					sum += part.value;
				return sum;
			}
		}

		public Part GetPart(string source)
		{
			Part part;
			if (!_parts.TryGetValue(source, out part))
			{
				part = new Part();
				_parts.Add(source, part);
			}
			return part;
		}

		/// <summary>
		/// Returns true when the value differs from the stored one.
		/// </summary>
		public bool SetPart(string source, float value)
		{
			Part part = GetPart(source);
			if (part.value == value)
				return false;
			part.value = value;
			return true;
		}
	}
}
