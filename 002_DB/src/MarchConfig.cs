using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How marching armies are drawn on the kingdom map, one MarchInfo a troop view type: unit sizes,
/// the spacing of ranks and files, and the formations by troop count. Lengths are in map units
/// before a formation's radius or scale is applied. Ranged and artillery units also fire missiles
/// while attacking: the first after the delay, then one every interval.
/// </summary>
public static class MarchConfig
{
	public class MarchInfo
	{
		/// <summary>Unit size while marching and while attacking.</summary>
		public float unitScale_move;
		public float unitScale_action;

		/// <summary>Half the width of a rank; the distance between ranks; the room kept in front of
		/// the first rank and behind the last.</summary>
		public float formationLineWidth;
		public float formationLineStep;
		public float formationHeadStep;
		public float formationTailStep;

		/// <summary>Ascending troop counts; a count above the n-th one uses formation_move[n + 1], so
		/// formation_move has one entry more.</summary>
		public int[] unitStepCount;

		/// <summary>Ranks (x) by files (y) of each step.</summary>
		public Vector2[] formation_move;

		/// <summary>The four corners that melee units spread between when they attack; for ranged and
		/// artillery the first entry holds the rank width (x), rank spacing (y) and how far the line
		/// stands back from the target (z).</summary>
		public Vector3[] formation_action;

		/// <summary>The values in the order of the fields above.</summary>
		public MarchInfo(float move, float action, float lineWidth, float lineStep, float headStep, float tailStep,
			int[] stepCount, Vector2[] formationMove, Vector3[] formationAction)
		{
			unitScale_move = move;
			unitScale_action = action;
			formationLineWidth = lineWidth;
			formationLineStep = lineStep;
			formationHeadStep = headStep;
			formationTailStep = tailStep;
			unitStepCount = stepCount;
			formation_move = formationMove;
			formation_action = formationAction;
		}
	}

	static readonly Vector3[] MELEE_CORNERS = new Vector3[]
	{
		new Vector3(0f, -0.5f, 0f),
		new Vector3(1f, 0f, 0f),
		new Vector3(0f, 0.5f, 0f),
		new Vector3(-1f, 0f, 0f)
	};

	public static readonly MarchInfo baseInfo = new MarchInfo(1f, 1f, 0.3f, 0.25f, 0.1f, 0.1f,
		new int[] { 0 },
		new Vector2[] { new Vector2(1, 1), new Vector2(1, 1) },
		MELEE_CORNERS);

	public static readonly MarchInfo infantryInfo = new MarchInfo(1f, 1.1f, 0.3f, 0.25f, 0.1f, 0.1f,
		new int[] { 100, 1000, 10000 },
		new Vector2[] { new Vector2(1, 2), new Vector2(2, 3), new Vector2(3, 3), new Vector2(4, 4) },
		MELEE_CORNERS);

	public static readonly MarchInfo rangeInfo = new MarchInfo(1f, 1.1f, 0.3f, 0.25f, 0.1f, 0.1f,
		new int[] { 100, 1000, 10000 },
		new Vector2[] { new Vector2(1, 2), new Vector2(2, 3), new Vector2(3, 3), new Vector2(4, 4) },
		new Vector3[] { new Vector3(1.2f, 0.5f, 1.5f) });

	public static readonly MarchInfo cavalryInfo = new MarchInfo(1.2f, 1.3f, 0.35f, 0.35f, 0.15f, 0.15f,
		new int[] { 100, 1000, 10000 },
		new Vector2[] { new Vector2(1, 2), new Vector2(2, 2), new Vector2(2, 3), new Vector2(3, 4) },
		MELEE_CORNERS);

	public static readonly MarchInfo artyFarInfo = new MarchInfo(1.4f, 1.4f, 0.4f, 0.45f, 0.2f, 0.2f,
		new int[] { 100, 1000 },
		new Vector2[] { new Vector2(1, 1), new Vector2(1, 2), new Vector2(2, 2) },
		new Vector3[] { new Vector3(1.4f, 0.8f, 2.5f) });

	public static readonly MarchInfo darkKnightInfo = new MarchInfo(1.5f, 1.6f, 0.3f, 0.5f, 0.2f, 0.2f,
		new int[0],
		new Vector2[] { new Vector2(1, 1) },
		MELEE_CORNERS);

	public static readonly MarchInfo dragonInfo = new MarchInfo(1.5f, 1.5f, 0.3f, 0.6f, 0.2f, 0.2f,
		new int[0],
		new Vector2[] { new Vector2(1, 1) },
		new Vector3[0]);

	/// <summary>Seconds from the start of an attack to a unit's first missile.</summary>
	public static readonly Dictionary<MarchViewControler.TroopViewType, float> MissileDelayTimeMap = new Dictionary<MarchViewControler.TroopViewType, float>
	{
		{ MarchViewControler.TroopViewType.class_ranged, 0.3f },
		{ MarchViewControler.TroopViewType.class_artyfar, 0.6f }
	};

	/// <summary>Seconds between a unit's missiles.</summary>
	public static readonly Dictionary<MarchViewControler.TroopViewType, float> MissileLastTimeMap = new Dictionary<MarchViewControler.TroopViewType, float>
	{
		{ MarchViewControler.TroopViewType.class_ranged, 1f },
		{ MarchViewControler.TroopViewType.class_artyfar, 2f }
	};
}
