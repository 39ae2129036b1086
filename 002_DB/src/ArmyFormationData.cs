/*
 * Turns a troop count into a formation grid and computes attack positions for each troop type.
 * Each subclass swaps in its own MarchConfig record through configInfo, and all size, scale and
 * step properties read from that record. SetData must run first: it fixes the step index, the grid
 * rows and columns, the active and maximum unit counts, and the formation length, all of which
 * CalcAttackFormation then uses. Every CalcAttackFormation builds unit-space offsets and hands
 * them to RecalcAttackFormation, which scales them by radius and moves them to deltaPos.
 */
using UnityEngine;

public class ArmyFormationData {
	public MarchViewControler.TroopViewType type { get; private set; }
	public int curTroopCount { get; private set; }
	public int curUnitCount;
	public int maxUnitCount { get; private set; }
	/// <summary>
	/// The last attack centre, written by most CalcAttackFormation overrides.
	/// </summary>
	public Vector3 centerDeltaPos = Vector3.zero;

	protected virtual MarchConfig.MarchInfo configInfo { get { return MarchConfig.baseInfo; } }
	
	public virtual float unitDefaultScale { get { return configInfo.unitScale_move; } }		//士兵的尺寸比例
	public virtual float unitAttackScale { get { return configInfo.unitScale_action; } }		//士兵攻击时的尺寸比例

	public virtual float formationHalfWidth { get { return configInfo.formationLineWidth; } }	//一排的宽度的一半
	public virtual float unitLineStep { get { return configInfo.formationLineStep; } }		//每一个步头占的长度
	public virtual float unitHeadLineStep { get { return configInfo.formationHeadStep; } }	//第一个步头的补偿
	public virtual float unitTailLineStep { get { return configInfo.formationTailStep; } }  	//最后一个步头的补偿
	/// <summary>
	/// The length a formation takes with no rows: the head compensation plus the tail compensation.
	/// </summary>
	public virtual float unitEmptyLineStep { get { return configInfo.formationHeadStep + configInfo.formationTailStep; } } //没有兵占用空间
	/// <summary>
	/// Troop thresholds per step. The move formation array needs one more entry than this, because
	/// the step index can equal its length.
	/// </summary>
	public virtual int[] unitStepCount { get { return configInfo.unitStepCount; } }
	public int curUnitStepIndex { get; private set; }
	
	// unitsLength 步头的长度
	protected float _unitsLength;
	public float unitsLength { get { return _unitsLength; } }
	
	
	public virtual Vector2[] unitsMoveFormation { get { return configInfo.formation_move; } }
	public virtual Vector3[] uintsActionFormation { get { return configInfo.formation_action; } }

	public Vector2 curUnitFormation { get; private set; }
	public int curUnitFormation_x  { get; private set; }
	public int curUnitFormation_y  { get; private set; }

	/// <summary>
	/// Ranged and ArtyFar override the missile type; every other type uses none.
	/// </summary>
	public virtual March.MarchSystem.MissileType missileType { get { return March.MarchSystem.MissileType.none; } }

	public virtual float SetData(MarchViewControler.TroopViewType inType, int inTroopCount) {
		type = inType;
		curTroopCount = inTroopCount;

		// Walks down from the top, so the index ends as the highest k whose threshold
		// unitStepCount[k-1] the count exceeds, or 0. With thresholds {10, 50}, 60 troops give 2,
		// 30 give 1 and 5 give 0.
		if(unitStepCount != null) {
			curUnitStepIndex = unitStepCount.Length;
			while(curUnitStepIndex > 0) {
				if(inTroopCount > unitStepCount[curUnitStepIndex - 1]) {
					break;
				}
				curUnitStepIndex--;
			}
		}

		_unitsLength = CalcFormationLength(curUnitStepIndex);
		if(unitsMoveFormation != null) {
			curUnitFormation = unitsMoveFormation[curUnitStepIndex];
			curUnitFormation_x = (int)curUnitFormation.x;
			curUnitFormation_y = (int)curUnitFormation.y;
			// Active units are rows times columns of the chosen grid entry; for example, (3, 4)
			// gives 12.
			curUnitCount = curUnitFormation_x * curUnitFormation_y;
		}
		// The maximum comes from the last grid entry, so it does not depend on the troop count; it
		// sizes the view array.
		maxUnitCount = (int)(unitsMoveFormation[(unitStepCount.Length)].x * unitsMoveFormation[(unitStepCount.Length)].y);

		return unitsLength;
	}

	/// <summary>
	/// Rows times the row step, plus head and tail. For example, 3 rows with a step of 0.5, a head
	/// of 0.3 and a tail of 0.2 give 2.0. Zero troops give 0 whatever the grid.
	/// </summary>
	protected virtual float CalcFormationLength(int index = 0) {
		if(curTroopCount == 0) {
			return 0;
		}
		return unitsMoveFormation[index].x * unitLineStep + unitEmptyLineStep;
	}

	/// <summary>
	/// Base layout: unit k sits at angle π + k·π/curUnitCount with up to ±5% jitter, on ellipse
	/// radii of 1.2 by 0.6 shrunk by a random 0 to 20%. With 4 units the angles are π, 1.25π, 1.5π
	/// and 1.75π, so before jitter the first unit sits at (-1.2, 0) and the rest curve below the
	/// centre. Results differ on each call because of Random.value.
	/// </summary>
	public virtual Vector3[] CalcAttackFormation(Vector3 deltaPos, float radius, Vector3 dir) {
		centerDeltaPos = deltaPos;
		Vector3[] posArr = new Vector3[curUnitCount];
		float dAng = Mathf.PI/curUnitCount;
		int index = 0;
		for(int h=0; h<curUnitFormation_x; h++) {
			for(int w=0; w<curUnitFormation_y; w++) {
				posArr[index].x=1.5f*Mathf.Cos(Mathf.PI+dAng*index*(Random.value*0.1f+0.95f))*1f*0.8f*(Random.value*0.2f+0.8f);
				posArr[index].y=0.75f*Mathf.Sin(Mathf.PI+dAng*index*(Random.value*0.1f+0.95f))*1f*0.8f*(Random.value*0.2f+0.8f);
				posArr[index].z=0f;
				index++;
			}
		}
		RecalcAttackFormation (ref posArr, deltaPos, radius);
		return posArr;
	}

	/// <summary>
	/// Each unit-space offset is scaled by radius and then shifted by deltaPos; a null array is
	/// left as it is.
	/// </summary>
	public virtual void RecalcAttackFormation(ref Vector3[] pos, Vector3 deltaPos, float radius) {
		if (pos == null)
			return;
		for (int i = 0; i < pos.Length; i++) {
			pos[i] *= radius;
			pos[i] += deltaPos;
		}
	}
}

public class ArmyFormationData_Infantry : ArmyFormationData{
	protected override MarchConfig.MarchInfo configInfo { get { return MarchConfig.infantryInfo; } }

	/// <summary>
	/// Infantry places units along two edges of a quad from formation_action; the two edges meet at
	/// corners[1].
	/// </summary>
	public override Vector3[] CalcAttackFormation(Vector3 deltaPos, float radius, Vector3 dir) {
		centerDeltaPos = deltaPos;
		dir.Normalize ();

		Vector3[] posArr = new Vector3[curUnitCount];
		Vector3[] corners = new Vector3[3];
		float xunit = Mathf.Abs (dir.x);
		float yunit = Mathf.Abs (dir.y);
		// The direction counts as horizontal when |x| exceeds twice |y|: (0.9, 0.4) is horizontal
		// and (0.8, 0.6) is vertical. The sign then picks which three of the four corners form the
		// V, with corners[1] as the shared apex.
		if (xunit > yunit * 2.0f) {
			if (dir.x > 0) {
				corners [0] = configInfo.formation_action [1];
				corners [1] = configInfo.formation_action [2];
				corners [2] = configInfo.formation_action [3];
			} else {
				corners [0] = configInfo.formation_action [3];
				corners [1] = configInfo.formation_action [0];
				corners [2] = configInfo.formation_action [1];
			}
		} else {
			if (dir.y > 0) {
				corners [0] = configInfo.formation_action [2];
				corners [1] = configInfo.formation_action [3];
				corners [2] = configInfo.formation_action [0];
			} else {
				corners [0] = configInfo.formation_action [0];
				corners [1] = configInfo.formation_action [1];
				corners [2] = configInfo.formation_action [2];
			}
		}

		// Columns in the left half walk from the apex toward corners[0] and the rest toward
		// corners[2], with t = 2·i/maxUnitCount. The counters start at 1 and carry across rows, so
		// the apex itself is skipped. With maxUnitCount 8, 4 columns and 2 rows, t goes 0.25, 0.5,
		// 0.75 and 1, which reaches the outer corner. Vector3.Lerp clamps t at 1.
		float step = 1.0f / maxUnitCount;
		int i=1, j=1;
		for(int h=0; h<curUnitFormation_x; h++) {
			for(int w=0; w<curUnitFormation_y; w++) {
				if (w < curUnitFormation_y / 2) {
					posArr[h*curUnitFormation_y+w] = Vector3.Lerp(corners[1], corners[0], (step * 2.0f * i));
					i++;
				} else {
					posArr[h*curUnitFormation_y+w] = Vector3.Lerp(corners[1], corners[2], (step * 2.0f * j));
					j++;
				}
			}
		}
		RecalcAttackFormation (ref posArr, deltaPos, radius);
		return posArr;
	}
}

public class ArmyFormationData_Ranged : ArmyFormationData{
	public override March.MarchSystem.MissileType missileType { get { return March.MarchSystem.MissileType.arrow_system; } }
	protected override MarchConfig.MarchInfo configInfo { get { return MarchConfig.rangeInfo; } }

	/// <summary>
	/// Ranged builds a grid facing inDir. Columns are spread across by formation_action[0].x /
	/// columns, rows are 0.4·formation_action[0].y apart going back, and the whole grid is pulled
	/// back by formation_action[0].z.
	/// </summary>
	public override Vector3[] CalcAttackFormation(Vector3 deltaPos, float radius, Vector3 inDir) {
		centerDeltaPos = deltaPos;
		Vector3[] posArr = new Vector3[curUnitCount];

		Vector3 noZDir = inDir;
		noZDir.z = 0;
		noZDir = noZDir.normalized;
		
		Vector3 noZDirRight;
		noZDirRight = new Vector3 ();
		noZDirRight.x = noZDir.y;
		noZDirRight.y = -noZDir.x;
		
		float lieStep = configInfo.formation_action[0].x / curUnitFormation_y;
		
		int unitIndex = 0;
		for (int backU = 0; backU < curUnitFormation_x; backU++) {
			// The index guard stops filling once every slot has been set.
			for(int lineStep = -(curUnitFormation_y - 1);lineStep < curUnitFormation_y && unitIndex < posArr.Length;lineStep+=2, unitIndex++){
				posArr [unitIndex] = (float)(-backU) * noZDir * 0.4f * configInfo.formation_action[0].y + lineStep  * lieStep * noZDirRight
					- configInfo.formation_action[0].z * noZDir;
			}
		}
		
		RecalcAttackFormation (ref posArr, deltaPos, radius);
		return posArr;
	}
}

public class ArmyFormationData_Cavalry : ArmyFormationData{
	protected override MarchConfig.MarchInfo configInfo { get { return MarchConfig.cavalryInfo; } }

	/// <summary>
	/// Cavalry uses the same corner choice as infantry, but each half starts at its outer corner (t
	/// from 0) and moves toward the apex corners[1]. With maxUnitCount 8, 4 columns and 2 rows, the
	/// left half gets t = 0, 0.25, 0.5 and 0.75 from corners[0].
	/// </summary>
	public override Vector3[] CalcAttackFormation(Vector3 deltaPos, float radius, Vector3 dir) {
		centerDeltaPos = deltaPos;
		dir.Normalize ();

		Vector3[] posArr = new Vector3[curUnitCount];
		Vector3[] corners = new Vector3[3];
		float xunit = Mathf.Abs (dir.x);
		float yunit = Mathf.Abs (dir.y);
		if (xunit > yunit * 2.0f) {
			if (dir.x > 0) {
				corners [0] = configInfo.formation_action [1];
				corners [1] = configInfo.formation_action [2];
				corners [2] = configInfo.formation_action [3];
			} else {
				corners [0] = configInfo.formation_action [3];
				corners [1] = configInfo.formation_action [0];
				corners [2] = configInfo.formation_action [1];
			}
		} else {
			if (dir.y > 0) {
				corners [0] = configInfo.formation_action [2];
				corners [1] = configInfo.formation_action [3];
				corners [2] = configInfo.formation_action [0];
			} else {
				corners [0] = configInfo.formation_action [0];
				corners [1] = configInfo.formation_action [1];
				corners [2] = configInfo.formation_action [2];
			}
		}
		
		float step = 1.0f / maxUnitCount;
		int i=0, j=0;
		for(int h=0; h<curUnitFormation_x; h++) {
			for(int w=0; w<curUnitFormation_y; w++) {
				if (w < curUnitFormation_y / 2) {
						posArr[h*curUnitFormation_y+w] = Vector3.Lerp(corners[0], corners[1], (step * 2.0f * i));
						i++;
				} else {
						posArr[h*curUnitFormation_y+w] = Vector3.Lerp(corners[2], corners[1], (step * 2.0f * j));
					j++;
				}
			}
		}
		RecalcAttackFormation (ref posArr, deltaPos, radius);
		return posArr;
	}
}

public class ArmyFormationData_ArtyFar : ArmyFormationData{
	public override March.MarchSystem.MissileType missileType { get { return March.MarchSystem.MissileType.rock_system; } }
	protected override MarchConfig.MarchInfo configInfo { get { return MarchConfig.artyFarInfo; } }

	/// <summary>
	/// ArtyFar uses the same grid as ranged, with columns 10% narrower.
	/// </summary>
	public override Vector3[] CalcAttackFormation(Vector3 deltaPos, float radius, Vector3 inDir) {
		Vector3[] posArr = new Vector3[curUnitCount];
		
		Vector3 noZDir = inDir;
		noZDir.z = 0;
		noZDir = noZDir.normalized;
		
		Vector3 noZDirRight;
		noZDirRight = new Vector3 ();
		noZDirRight.x = noZDir.y;
		noZDirRight.y = -noZDir.x;
		
		float lieStep = 0.9f * configInfo.formation_action[0].x / curUnitFormation_y;
		
		int unitIndex = 0;
		for (int backU = 0; backU < curUnitFormation_x; backU++) {
			for(int lineStep = -(curUnitFormation_y - 1);lineStep < curUnitFormation_y && unitIndex < posArr.Length;lineStep+=2, unitIndex++){
				posArr [unitIndex] = (float)(-backU) * noZDir * 0.4f * configInfo.formation_action[0].y + lineStep  * lieStep * noZDirRight
					- configInfo.formation_action[0].z * noZDir;
			}
		}
		
		RecalcAttackFormation (ref posArr, deltaPos, radius);
		return posArr;
	}
}

public class ArmyFormationData_DarkKnight : ArmyFormationData{
	protected override MarchConfig.MarchInfo configInfo { get { return MarchConfig.darkKnightInfo; } }

	/// <summary>
	/// DarkKnight uses the same layout as cavalry, built from this type's own config corners.
	/// </summary>
	public override Vector3[] CalcAttackFormation(Vector3 deltaPos, float radius, Vector3 dir) {
		centerDeltaPos = deltaPos;
		dir.Normalize ();
		
		Vector3[] posArr = new Vector3[curUnitCount];
		Vector3[] corners = new Vector3[3];
		float xunit = Mathf.Abs (dir.x);
		float yunit = Mathf.Abs (dir.y);
		if (xunit > yunit * 2.0f) {
			if (dir.x > 0) {
				corners [0] = configInfo.formation_action [1];
				corners [1] = configInfo.formation_action [2];
				corners [2] = configInfo.formation_action [3];
			} else {
				corners [0] = configInfo.formation_action [3];
				corners [1] = configInfo.formation_action [0];
				corners [2] = configInfo.formation_action [1];
			}
		} else {
			if (dir.y > 0) {
				corners [0] = configInfo.formation_action [2];
				corners [1] = configInfo.formation_action [3];
				corners [2] = configInfo.formation_action [0];
			} else {
				corners [0] = configInfo.formation_action [0];
				corners [1] = configInfo.formation_action [1];
				corners [2] = configInfo.formation_action [2];
			}
		}
		
		float step = 1.0f / maxUnitCount;
		int i=0, j=0;
		for(int h=0; h<curUnitFormation_x; h++) {
			for(int w=0; w<curUnitFormation_y; w++) {
				if (w < curUnitFormation_y / 2) {
					posArr[h*curUnitFormation_y+w] = Vector3.Lerp(corners[0], corners[1], (step * 2.0f * i));
					i++;
				} else {
					posArr[h*curUnitFormation_y+w] = Vector3.Lerp(corners[2], corners[1], (step * 2.0f * j));
					j++;
				}
			}
		}
		RecalcAttackFormation (ref posArr, deltaPos, radius);
		return posArr;
	}

	void Start () {
	
	}
	
	void Update () {
	
	}
}

public class ArmyFormationData_Dragon : ArmyFormationData
{
	protected override MarchConfig.MarchInfo configInfo { get { return MarchConfig.dragonInfo; } }

	/// <summary>
	/// Only slot 0 is placed, one unit behind along the flattened direction, so after scaling it
	/// sits radius behind deltaPos. Any further slots stay zero and end up at deltaPos.
	/// </summary>
	public override Vector3[] CalcAttackFormation(Vector3 deltaPos, float radius, Vector3 inDir) {
		Vector3[] posArr = new Vector3[curUnitCount];
		
		Vector3 noZDir = inDir;
		noZDir.z = 0;
		noZDir = noZDir.normalized;
		posArr [0] = -noZDir;

		RecalcAttackFormation (ref posArr, deltaPos, radius);

		return posArr;
	}
}
