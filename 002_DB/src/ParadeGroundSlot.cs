/*
 * Shows one parade-ground slot as a formation of sprite objects for a single troop type. Setting
 * unitType destroys the old sprites and builds a new grid from the type's formation size and
 * prefab. troopCount and totalCount then decide how many of those sprites are active, so a partly
 * filled slot shows a partial formation. Clear resets the counts and destroys the sprites.
 */
using UnityEngine;

public class ParadeGroundSlot : MonoBehaviour {

	[SerializeField]private TroopType _unitType = TroopType.invalid;
	[SerializeField]private int _troopCount;
	[SerializeField]private int _totalCount;
	[SerializeField]private int _displayCount;
	private int _troopFormationCount;
	private GameObject[] _troopFormationGO;
	private Vector3[] _troopFormationPos;
	private Vector2 __troopFormation;
	

	public void SetSlot (TroopType inType, int inTroopCount, int inTroopTotalCount) {
		// The type is set first so that the sprites and _troopFormationCount exist before the
		// counts compute displayCount and toggle them.
		unitType = inType;
		totalCount = inTroopTotalCount;
		troopCount = inTroopCount;
	}

	public void Clear() {
		// Counts are reset before the type, while the sprites still exist to be deactivated. With
		// a non-zero total, troopCount 0 briefly gives displayCount 1, until totalCount 0 sets it
		// to 0.
		troopCount = 0;
		totalCount = 0;
		unitType = TroopType.invalid;
	}
	
	#region 属性

	public TroopType unitType {
		get { return _unitType; }
		set {
			if (_unitType != value) {
				_unitType = value;

				if (_unitType == TroopType.invalid) {
					_DestroySprites();
				}
				else {
					_CreateSprites();
				}
			}
		}
	}

	public int troopCount {
		get { return _troopCount; }
		set {
			_troopCount = value;
			_ResetDisplayCount();
		}
	}

	public int totalCount {
		get { return _totalCount; }
		set {
			if (_totalCount != value) {
				_totalCount = value;
				_ResetDisplayCount();
			}
		}
	}

	public int displayCount {
		get { return _displayCount; }
		set {
			if (_displayCount != value) {
				// Values above the formation size are clamped to it. Objects below the new count
				// are activated and the rest are deactivated.
				if (value > _troopFormationCount) {
					_displayCount = _troopFormationCount;
				}
				else {
					_displayCount = value;
				}
				for (int i=_displayCount-1; i>=0; --i) {
					_troopFormationGO[i].SetActive(true);
				}
				for (int i=_displayCount; i<_troopFormationCount; ++i) {
					_troopFormationGO[i].SetActive(false);
				}
			}
		}
	}

	Vector2 _troopFormation {
		get { return __troopFormation; }
		set {
			__troopFormation = value;
			_troopFormationCount = (int)(_troopFormation.x * _troopFormation.y);
			
			_troopFormationPos = new Vector3[_troopFormationCount];
			// Each step vector is the config direction scaled by 100 / (2 * size), and positions
			// use twice that, so neighbours are 100 / size apart. begin centres the grid on the
			// origin; four columns, for example, sit at -3, -1, 1 and 3 half-steps.
			Vector3 dirx = ParadeGroundConfig.FORMATION_DIR_X*100/(value.x*2f);
			Vector3 diry = ParadeGroundConfig.FORMATION_DIR_Y*100/(value.y*2f);
			Vector3 begin = - dirx * (value.x-1) - diry * (value.y-1);
			for (int i=0; i<(int)value.y; ++i) {
				for (int j=0; j<(int)value.x; ++j){
					_troopFormationPos[i*(int)value.x+j] = begin + dirx * j * 2 + diry * i * 2;
					if((unitType == TroopType.class_cavalry) && j%2 == 1){
						_troopFormationPos[i*(int)value.x+j]+= dirx * 0.5f;
					}
					// z runs from -count up to -1 with the index, so later entries sit nearer z =
					// 0.
					_troopFormationPos[i*(int)value.x+j].z = -_troopFormationCount + (i*(int)value.x+j);
				}
			}
		}
	}


	#endregion
	
	
	void _CreateSprites() {
		_DestroySprites();

		// A type with no formation gives Vector2.zero, so the count is 0 and no objects are
		// created.
		_troopFormation = _GetTroopFormationByType();
		_troopFormationGO = new GameObject[_troopFormationCount];
		
		Object troopModel = _GetTroopModelByType();
		
		for (int i=0; i<_troopFormationCount; ++i) {
			_troopFormationGO[i] = Object.Instantiate(troopModel) as GameObject;
			_troopFormationGO[i].name = string.Format("{0}_{1}",unitType.ToString(),100+i);
			_troopFormationGO[i].transform.parent = transform;
			_troopFormationGO[i].transform.localPosition = _troopFormationPos[i];
			_troopFormationGO[i].transform.rotation = Quaternion.identity;
			_troopFormationGO[i].SetActive(false);
			SpriteRenderer spriteRenderer = _troopFormationGO[i].GetComponent<SpriteRenderer>();
			// Earlier entries get higher sorting orders and draw over later ones.
			spriteRenderer.sortingOrder = _troopFormationCount-i;
		}
		// All new objects start inactive, so the stored count is set to 0 directly rather than
		// through the displayCount setter.
		_displayCount = 0;
	}

	void _DestroySprites() {
		if (_troopFormationGO != null) {
			for (int i=0; i<_troopFormationGO.Length; ++i) {
				Destroy(_troopFormationGO[i]);
			}
		}
	}

	void _ResetDisplayCount() {
		if (_totalCount == 0) {
			displayCount = 0;
		}
		else {
			// Example with a 12-sprite formation: 76 of 112 gives (int)(0.678 * 12) + 1 = 9 active
			// sprites, while 112 of 112 gives 13, which the setter clamps to 12.
			displayCount = (int)(((float)_troopCount/(float)_totalCount) * _troopFormationCount) + 1;	// 这个1是为了进度过程中只要存在就显示部队
		}
	}

	Vector2 _GetTroopFormationByType() {
		switch (unitType) {
		case TroopType.class_infantry:
		case TroopType.class_ranged:
		case TroopType.class_artyclose:
			return ParadeGroundConfig.FORMATION_INFANTRY_RANGED_ARTYCLOSE_TROOPS;
			
		case TroopType.class_cavalry:
			return ParadeGroundConfig.FORMATION_CAVARLY_TROOPS;

		case TroopType.class_artyfar:
			return ParadeGroundConfig.FORMATION_ARTYFAR;
		}
		
		return Vector2.zero;
	}

	Object _GetTroopModelByType() {
		switch (unitType) {
		case TroopType.class_infantry:
			return AssetManager.Instance.HandyLoad("Prefab/ParadeGround/InfantryParadeGround", null);
			
		case TroopType.class_ranged:
			return AssetManager.Instance.HandyLoad("Prefab/ParadeGround/Ranged", null);
			
		case TroopType.class_cavalry:
			return AssetManager.Instance.HandyLoad("Prefab/ParadeGround/Cavalry", null);
			
		case TroopType.class_artyclose:
			return AssetManager.Instance.HandyLoad("Prefab/ParadeGround/ArtyClose", null);
			
		case TroopType.class_artyfar:
			return AssetManager.Instance.HandyLoad("Prefab/ParadeGround/ArtyFar", null);
			
		}
		return null;
	}
}
