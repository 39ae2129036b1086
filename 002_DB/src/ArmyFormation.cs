/*
 * Lays out and drives the unit models of one marching troop group as children of this object.
 * SetUnits picks a formation data object for the troop type, builds the unit views once from a
 * prefab, and then switches how many of them are active. Rotate places the active units on a grid
 * behind the group along a direction and sets their render order. Attack asks the formation data
 * for target points, using the direction stored by Rotate. Views are indexed row-major (row *
 * columns + column), which Rotate, FadeOut and Attack all rely on, so SetUnits must run before any
 * of the other calls.
 */
using UnityEngine;

public class ArmyFormation : MonoBehaviour {
	ArmyUnitView[] _unitViews;
	bool _isCreated;

	public float deltaPos { get; private set; }
	public float unitsLength { get; private set; }
	public MarchViewControler.TroopViewType type { get; private set; }
	public ArmyFormationData formationData { get; private set; }

	/// <summary>
	/// Setting dir stores the normalized vector and refreshes _dir2 through
	/// MarchViewControler.CalcVector3, so the two stay in step; only Rotate assigns it.
	/// </summary>
	public Vector3 dir {
		get {
			return _dir;
		}
		private set {
			this._dir = value.normalized;
			MarchViewControler.CalcVector3(dir, ref _dir2);
		}
	}
	private Vector3 _dir;
	private Vector2 _dir2 = new Vector2();

	/// <summary>
	/// Input for SetUnits; the dragon level and tendency reach the unit views only when the type is
	/// class_dragon.
	/// </summary>
	public class Param {
		public MarchViewControler.TroopViewType type;
		public int troopsCount;
		public float deltaPos;
		public DB.DragonData.Tendency dragonTendency;
		public int dragonLevel;
		public bool setImd = true;

		public Param() {
		}

		public void Show() {
		}
	}

	/// <summary>
	/// Show and Hide touch only active units, so the spare views beyond curUnitCount stay hidden.
	/// </summary>
	public void Show() {
		if(_unitViews != null) {
			for(int i=0; i<_unitViews.Length; i++) {
				if(_unitViews[i].gameObject.activeSelf) {
					_unitViews[i].Show(0);
				}
			}
		}
	}

	public void Hide() {
		if(_unitViews != null) {
			for(int i=0; i<_unitViews.Length; i++) {
				if(_unitViews[i].gameObject.activeSelf) {
					_unitViews[i].Hide(0);
				}
			}
		}
	}

	public void FadeIn(float ArmySpeed, Vector3 showPosition, bool isDisplayByLine = true) {
		for(int i=0; i<_unitViews.Length; i++) {
			if(_unitViews[i].gameObject.activeSelf) {
				if(isDisplayByLine) {
					_unitViews[i].Show(showPosition);
				}
				else {
					_unitViews[i].Show(0);
				}
			}
		}
	}

	/// <summary>
	/// Hides active units row by row. When isDisplayByLine is set and the speed is positive, each
	/// unit gets a delay of deltaPos / ArmySpeed (deltaPos 2 and speed 4 give 0.5); otherwise the
	/// delay is 0.
	/// </summary>
	public void FadeOut(float ArmySpeed, bool isDisplayByLine = true) {
		for(int i=0; i<formationData.curUnitFormation_x; i++) {
			for(int u=0; u<formationData.curUnitFormation_y; u++) {
				if(_unitViews[i * formationData.curUnitFormation_y + u].gameObject.activeSelf) {
					_unitViews[i * formationData.curUnitFormation_y + u].Hide(isDisplayByLine && ArmySpeed > 0 ? deltaPos / ArmySpeed : 0);
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the formation data for param.type on every call and returns the formation length
	/// computed by SetData. The view array and its models are created only on the first call, from
	/// that call's prefab and sized by maxUnitCount; later calls reuse them and only change which
	/// views are active.
	/// </summary>
	public float SetUnits(Param param) {
		param.Show ();

		deltaPos = param.deltaPos;
		formationData = this._CreateArmyFormationData(param.type);
		this.unitsLength = formationData.SetData (param.type, param.troopsCount);
		type = param.type;

		if (_unitViews == null) {
			_unitViews = new ArmyUnitView[formationData.maxUnitCount];

			UnityEngine.Object troopModelPrefab = GetUnitModelOrg (param.type);

			ArmyUnitView.Param paramObj = new ArmyUnitView.Param ();
			paramObj.parentTrans = transform;

			if (type == MarchViewControler.TroopViewType.class_dragon) {
				paramObj.dragonLevel = param.dragonLevel;
				paramObj.dragonTendency = param.dragonTendency;
			}

			for (int i = 0; i < formationData.maxUnitCount; i++) {
				GameObject unitOrg = GameObject.Instantiate (troopModelPrefab) as GameObject;
				unitOrg.transform.parent = transform;
				unitOrg.transform.localPosition = Vector3.zero;
				// Names run troop_<type>_100, troop_<type>_101, and so on, one per slot.
				unitOrg.name = string.Format ("troop_{0}_{1}", param.type.ToString (), 100 + i);

				_unitViews [i] = unitOrg.GetComponent<ArmyUnitView> ();
				_unitViews [i].Setup (formationData, paramObj);
			}
		}
		// Only the first curUnitCount views stay active, so a smaller troop count hides the tail
		// of the array instead of destroying it.
		for (int i = 0; i < formationData.maxUnitCount; i++) {
			_unitViews [i].gameObject.SetActive (i < formationData.curUnitCount);
		}

		_isCreated = true;

		return unitsLength;
	}

	/// <summary>
	/// Reuses SetUnits with zero troops, so CalcFormationLength reports a length of 0.
	/// </summary>
	public void ClearUnitsImd(MarchViewControler.TroopViewType inType) {
		type = inType;
		Param param = new Param ();
		param.type = inType;
		param.troopsCount = 0;
		param.deltaPos = 0;
		SetUnits (param);
	}

	/// <summary>
	/// Dark knight variants 1 to 3 share one data class; unlisted types get the base class.
	/// </summary>
	private ArmyFormationData _CreateArmyFormationData(MarchViewControler.TroopViewType inType) {
		switch (inType) {
		default:
			return new ArmyFormationData ();
		case MarchViewControler.TroopViewType.class_infantry:
			return new ArmyFormationData_Infantry ();
		case MarchViewControler.TroopViewType.class_ranged:
			return new ArmyFormationData_Ranged ();
		case MarchViewControler.TroopViewType.class_cavalry:
			return new ArmyFormationData_Cavalry ();
		case MarchViewControler.TroopViewType.class_artyfar:
			return new ArmyFormationData_ArtyFar ();
		case MarchViewControler.TroopViewType.class_dragon:
			return new ArmyFormationData_Dragon ();
		case MarchViewControler.TroopViewType.class_darkKnight_1:
		case MarchViewControler.TroopViewType.class_darkKnight_2:
		case MarchViewControler.TroopViewType.class_darkKnight_3:
			return new ArmyFormationData_DarkKnight ();
		}
	}

	/// <summary>
	/// Unlisted types fall back to the infantry prefab, and each dark knight variant has its own
	/// prefab.
	/// </summary>
	UnityEngine.Object GetUnitModelOrg(MarchViewControler.TroopViewType type) {
		switch(type) {
		default:
			return AssetManager.Instance.HandyLoad ("Prefab/TroopModels/Infantry", null);
		case MarchViewControler.TroopViewType.class_infantry:
			return AssetManager.Instance.HandyLoad ("Prefab/TroopModels/Infantry", null);
		case MarchViewControler.TroopViewType.class_ranged:
			return AssetManager.Instance.HandyLoad ("Prefab/TroopModels/Archer", null);
		case MarchViewControler.TroopViewType.class_dragon:
			return AssetManager.Instance.HandyLoad ("Prefab/TroopModels/Dragon", null);
		case MarchViewControler.TroopViewType.class_cavalry:
			return AssetManager.Instance.HandyLoad ("Prefab/TroopModels/Knight", null);
		case MarchViewControler.TroopViewType.class_artyfar:
			return AssetManager.Instance.HandyLoad ("Prefab/TroopModels/Catapult", null);
		case MarchViewControler.TroopViewType.class_darkKnight_1:
			return AssetManager.Instance.HandyLoad ("Prefab/TroopModels/Fallen_knight_1", null);
		case MarchViewControler.TroopViewType.class_darkKnight_2:
			return AssetManager.Instance.HandyLoad ("Prefab/TroopModels/Fallen_knight_2", null);
		case MarchViewControler.TroopViewType.class_darkKnight_3:
			return AssetManager.Instance.HandyLoad ("Prefab/TroopModels/Fallen_knight_3", null);
		}
	}

	public void Rotate(Vector3 inDir, bool setImd) {
		dir = inDir;

		// noZDir is the direction flattened to the XY plane. noZDirRight, (y, -x), is that
		// direction turned a quarter turn clockwise and serves as the across-row axis.
		Vector3 noZDir = inDir;
		noZDir.z = 0;
		noZDir = noZDir.normalized;

		Vector3 noZDirRight;
		noZDirRight = new Vector3 ();
		noZDirRight.x = noZDir.y;
		noZDirRight.y = -noZDir.x;

		// lineStep runs from -(cols-1) to cols-1 in steps of 2, so units sit symmetrically about
		// the centre line. With 4 columns and a half width of 1, lieStep is 0.25 and the offsets
		// are -0.75, -0.25, 0.25 and 0.75.
		float lieStep = formationData.formationHalfWidth / formationData.curUnitFormation_y;

		int unitIndex = 0;
		Vector3 backPos = Vector3.zero;
		for(int backU = 0; backU < formationData.curUnitFormation_x; backU++) {
			for(int lineStep = -(formationData.curUnitFormation_y - 1); lineStep < formationData.curUnitFormation_y; lineStep += 2) {
				if(_unitViews[unitIndex].gameObject.activeSelf) {
					// Row backU sits behind the origin by deltaPos, plus the head step, plus backU
					// row steps.
					backPos = -(deltaPos + formationData.unitHeadLineStep + backU * formationData.unitLineStep) * noZDir
						+ lineStep * lieStep * noZDirRight;
					SetUnitModel (_unitViews[unitIndex], inDir, backPos, setImd);
				}
				// unitIndex advances even for inactive units, so it keeps the row-major slot
				// mapping.
				unitIndex++;
			}
		}

		int[] renderArr = new int[formationData.curUnitCount];
		for(int i=0; i<formationData.curUnitCount; i++){
			renderArr [i] = i;
		}
		//按y倒序排序，当y相同时，按x倒序排序
		int tmpIndex = 0;
		// Sorts the active indices by local y descending, then by x descending, swapping in place.
		// The unit with the highest y comes first and gets the smallest sort value; lower units
		// get larger values.
		for (int i = 0; i < renderArr.Length; i++) {
			for (int j = i; j < renderArr.Length; j++) {
				if(_unitViews[renderArr[j]].transform.localPosition.y > _unitViews[renderArr[i]].transform.localPosition.y 
					|| (_unitViews[renderArr[j]].transform.localPosition.y == _unitViews[renderArr[i]].transform.localPosition.y 
						&& _unitViews[renderArr[j]].transform.localPosition.x > _unitViews[renderArr[i]].transform.localPosition.x)){
					tmpIndex = renderArr [i];
					renderArr [i] = renderArr [j];
					renderArr [j] = tmpIndex;
				}
			}
		}
		for(int i=0; i<formationData.curUnitCount; i++){
			_unitViews[renderArr[i]].SetRenderer(i + 29999, "March");
		}
	}

	private void SetUnitModel(ArmyUnitView unitView, Vector3 dir, Vector3 pos, bool setImd = true) {
		// Dividing by the parent's lossy scale cancels that scale, so the unit's world size
		// follows unitDefaultScale.
		unitView.transform.localScale = new Vector3(
			formationData.unitDefaultScale / this.transform.lossyScale.x,
			formationData.unitDefaultScale / this.transform.lossyScale.y,
			formationData.unitDefaultScale / this.transform.lossyScale.z);
		unitView.SetTo (pos);
		unitView.Rotate (dir);
	}

	public void Move() {
		if(_unitViews != null) {
			// Only the first curUnitCount slots are checked, which are the ones SetUnits left
			// active.
			for(int i=0; i<formationData.curUnitCount; i++) {
				if(_unitViews[i].gameObject.activeSelf) {
					_unitViews[i].Move();
				}
			}
		}
	}

	//战斗表现
	public void Attack(Vector3 deltaPos, float radius) {
		// Uses the dir set by the last Rotate. Target i goes to view i, so the array must hold
		// curUnitCount entries.
		Vector3[] targetArr = formationData.CalcAttackFormation(deltaPos, radius, dir);
		for(int i=0; i<formationData.curUnitCount; i++) {
			_unitViews[i].Attack(targetArr[i], deltaPos);
		}
	}

	/// <summary>
	/// Index 0 attacks, index 1 hides, and any other value does nothing.
	/// </summary>
	public void Action(int actionIndex, Vector3 detalPos, float radius) {
		switch(actionIndex) {
		case 0:
			Attack(detalPos, radius);
			break;
		case 1:
			Hide();
			break;
		}
	}

	/// <summary>
	/// Disposes every view, whether active or not.
	/// </summary>
	public void Dispose() {
		if(_unitViews != null) {
			for(int i=0; i<_unitViews.Length; i++) {
				_unitViews[i].Dispose();
			}
		}
	}
}
