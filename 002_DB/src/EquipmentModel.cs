/*
 * Wraps one piece of hero equipment data and the mesh objects cloned from its prefab, so they can
 * be rebound to a character skeleton by bone name and later destroyed. Create only stores the
 * data, parent and flag. The nested MeshDetail records each renderer's bone names when it is
 * cloned. The model's AssignBones walks the main and left-hand instance arrays, asking each
 * MeshDetail to resolve its names under the given root, and caches the root and the result.
 * Destroy releases every instance and nulls both arrays.
 */
using UnityEngine;

public class EquipmentModel
{
	private Hero_EquipmentData _equipmentData;
	private MeshDetail[] _modelInstances;
	/// <summary>
	/// model instance for weapon
	/// </summary>
	private MeshDetail[] _leftModelInstance;
	//是否可见(是否挂载)
	private bool _visible = false;
	private Transform _parent = null;
	/// <summary>
	/// Root last passed to AssignBones; together with _assignBonesSucceed it lets a repeat call on
	/// the same skeleton return at once.
	/// </summary>
	private Transform _boneRoot = null;
	private bool _instantiateModel = false;
	/// <summary>
	/// Reset to false before each binding pass and left false when any instance fails, so a failed
	/// root is searched again on the next call.
	/// </summary>
	private bool _assignBonesSucceed = false;
	private bool _isFemale = false;

	#region interface

	/// <summary>
	/// Returns null for null data; no meshes are cloned here.
	/// </summary>
	public static EquipmentModel Create(Transform inParent, Hero_EquipmentData inData, bool inFemale)
	{
		if (inData == null)
			return null;
		EquipmentModel em = new EquipmentModel();
		em._equipmentData = inData;
		em._parent = inParent;
		em._isFemale = inFemale;
		return em;
	}

	private static bool InitMeshDetail(string inPrefabName, Transform inParent, out MeshDetail[] outDetail)
	{
		outDetail = null;
		Object prefab = null;
		if (prefab == null)
		{
			return false;
		}

		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go == null)
		{
			Debug.LogError(string.Format("Object {0} is not a GameObject", prefab.name));
			Object.Destroy(prefab);
			return false;
		}

		// Renderers are gathered from the whole clone, root included. Skinned ones fill the front
		// of the array and static ones follow, so with 2 skins and 1 filter the filter's detail
		// sits at index 2.
		SkinnedMeshRenderer[] skins = go.GetComponentsInChildren<SkinnedMeshRenderer>();
		MeshFilter[] filters = go.GetComponentsInChildren<MeshFilter>();
		if (skins.Length + filters.Length <= 0)
		{
			Object.Destroy(go);
			return false;
		}

		// Each MeshDetail moves its renderer's object under inParent, so only the clone's root may
		// be left holding nothing; rootUsed records whether the root itself carries one of the
		// renderers.
		bool rootUsed = false;
		outDetail = new MeshDetail[skins.Length + filters.Length];
		for (int i = 0; i < skins.Length; ++i)
		{
			outDetail[i] = new MeshDetail(inParent, skins[i]);
			if (outDetail[i].skinInstance && outDetail[i].skinInstance.gameObject == go)
			{
				rootUsed = true;
			}
		}
		for (int i = 0; i < filters.Length; ++i)
		{
			int index = i + skins.Length;
			outDetail[index] = new MeshDetail(inParent, filters[i]);
			if (outDetail[index].staticInstance && outDetail[index].staticInstance.gameObject == go)
			{
				rootUsed = true;
			}
		}

		// An unused root is destroyed, but the renderer objects were already reparented out of it
		// and survive. A root that hosts a renderer is kept because its MeshDetail now owns it,
		// and only then is the result true.
		if (!rootUsed)
		{
			Object.Destroy(go);
		}
		return rootUsed;
	}

	public Hero_EquipmentData EquipmentData
	{
		get { return _equipmentData; }
	}

	/// <summary>
	/// One cloned renderer, skinned or static, plus the bone names needed to rebind a skinned one
	/// to another skeleton.
	/// </summary>
	public class MeshDetail
	{
		public const string DefaultRootBone = "Bip001";
		public SkinnedMeshRenderer skinInstance;
		public MeshFilter staticInstance;
		public Renderer renderer;
		public string[] boneNames;
		public string rootBoneName = string.Empty;

		/// <summary>
		/// Places the object under inParent with identity local transform, records the root bone
		/// name and one name per bone (a null bone leaves a null name at that index), and
		/// deactivates it until Attach shows it.
		/// </summary>
		public MeshDetail(Transform inParent, SkinnedMeshRenderer inSkin)
		{
			skinInstance = inSkin;
			if (skinInstance)
			{
				skinInstance.transform.parent = inParent;
				skinInstance.transform.localPosition = Vector3.zero;
				skinInstance.transform.localRotation = Quaternion.identity;
				skinInstance.transform.localScale = Vector3.one;
				if (skinInstance.rootBone == null)
				{
					rootBoneName = DefaultRootBone;
				}
				else
				{
					rootBoneName = skinInstance.rootBone.name;
				}

				if (skinInstance.bones.Length > 0)
				{
					boneNames = new string[skinInstance.bones.Length];
					for (int i = 0; i < boneNames.Length; ++i)
					{
						if (skinInstance.bones[i] != null)
						{
							boneNames[i] = skinInstance.bones[i].name;
						}
					}
				}
				skinInstance.gameObject.SetActive(false);
				renderer = skinInstance;
			}
		}

		public MeshDetail(Transform inParent, MeshFilter inMeshFilter)
		{
			staticInstance = inMeshFilter;
			if (staticInstance)
			{
				staticInstance.transform.parent = inParent;
				staticInstance.transform.localPosition = Vector3.zero;
				staticInstance.transform.localRotation = Quaternion.identity;
				staticInstance.transform.localScale = Vector3.one;
				staticInstance.gameObject.SetActive(false);

				renderer = staticInstance.GetComponent<Renderer>();
			}
		}

		public void Destroy()
		{
			if (skinInstance)
			{
				GameObject.Destroy(skinInstance.gameObject);
			}else if (staticInstance)
			{
				GameObject.Destroy(staticInstance.gameObject);
			}
		}

		/// <summary>
		/// Static details succeed at once. The root is found by name under inRoot (an empty name
		/// means inRoot itself), then each recorded name under that root; unnamed entries stay null
		/// so indices keep matching the mesh's bone weights. The first missing name logs and
		/// returns false before the renderer is touched, so rootBone and bones change only when
		/// every name resolved.
		/// </summary>
		public bool AssignBones(Transform inRoot)
		{
			if (skinInstance == null)
			{
				return true;
			}
			if (inRoot == null)
			{
				return false;
			}
			Transform root = rootBoneName.Length > 0 ? Utils.SearchHierarchyForBone(inRoot, rootBoneName, false) : inRoot;
			if (root == null)
			{
				D.error("Object: " + skinInstance.name + " can not find the root bone: " + rootBoneName + " in hierarchy: " + inRoot.name);
				return false;
			}
			Transform[] bones = new Transform[boneNames.Length];
			for (int i = 0; i < bones.Length; ++i)
			{
				if (boneNames[i] == null || boneNames[i].Length <= 0)
				{
					continue;
				}
				bones[i] = Utils.SearchHierarchyForBone(root, boneNames[i], false);
				if (bones[i] == null)
				{
					D.error("Object: " + skinInstance.name + " can not find the bone: " + boneNames[i] + " in hierarchy: " + root.name);
					return false;
				}
			}
			skinInstance.rootBone = root;
			skinInstance.bones = bones;
			return true;
		}

		/// <summary>
		/// Shows or hides the object, reparents it with identity local transform and copies the
		/// parent's layer so it is drawn and culled like its parent; a null parent keeps the
		/// current layer.
		/// </summary>
		public void Attach(Transform inParent, bool inVisible)
		{
			if (skinInstance)
			{
				skinInstance.gameObject.SetActive(inVisible);
				skinInstance.transform.parent = inParent;
				if (inParent != null)
				{
					skinInstance.gameObject.layer = inParent.gameObject.layer;
				}
				skinInstance.transform.localPosition = Vector3.zero;
				skinInstance.transform.localRotation = Quaternion.identity;
				skinInstance.transform.localScale = Vector3.one;
			}
			if (staticInstance)
			{
				staticInstance.gameObject.SetActive(inVisible);
				staticInstance.transform.parent = inParent;
				if (inParent != null)
				{
					staticInstance.gameObject.layer = inParent.gameObject.layer;
				}
				staticInstance.transform.localPosition = Vector3.zero;
				staticInstance.transform.localRotation = Quaternion.identity;
				staticInstance.transform.localScale = Vector3.one;
			}
		}
	};

	public void Destroy()
	{
		if (_modelInstances != null)
		{
			for (int i = 0; i < _modelInstances.Length; ++i)
			{
				_modelInstances[i].Destroy();
			}
			_modelInstances = null;
		}
		if (_leftModelInstance != null)
		{
			for (int i = 0; i < _leftModelInstance.Length; ++i)
			{
				_leftModelInstance[i].Destroy();
			}
			_leftModelInstance = null;
		}
	}

	/// <summary>
	/// Fails on a null root. Binding stops at the first failing instance; when neither array holds
	/// instances the flag stays false and the call also returns false. After a full success,
	/// passing the same root again returns true without searching.
	/// </summary>
	public bool AssignBones(Transform inRoot)
	{
		if (inRoot == null)
		{
			return false;
		}
		if (_boneRoot == inRoot && _assignBonesSucceed)
		{
			return true;
		}

		InstantiateModel();

		_assignBonesSucceed = false;
		_boneRoot = inRoot;
		if (_modelInstances != null)
		{
			for (int i = 0; i < _modelInstances.Length; ++i)
			{
				_assignBonesSucceed = _modelInstances[i].AssignBones(_boneRoot);
				if (!_assignBonesSucceed)
				{
					return _assignBonesSucceed;
				}
			}
		}
		if (_leftModelInstance != null)
		{
			for (int i = 0; i < _leftModelInstance.Length; ++i)
			{
				_assignBonesSucceed = _leftModelInstance[i].AssignBones(_boneRoot);
				if (!_assignBonesSucceed)
				{
					return _assignBonesSucceed;
				}
			}
		}
		return _assignBonesSucceed;
	}

	public void Attach(Transform inParent, Transform inRightHand, Transform inLeftHand, bool inVisible)
	{
	}

	private void InstantiateModel()
	{
	}

	#endregion
}
