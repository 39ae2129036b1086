/*
 * Character-side component that, on Awake, takes the current hero from the game engine when one is
 * running, caches the Animator and clones the base weapon prefabs into the hand bones. Skin colour
 * changes go through SetSkin, which tints each collected skin renderer through a shader colour
 * property.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HeroEquipments : MonoBehaviour
{
	/// <summary>
	/// Shader property names that the skin and dye colours are written to.
	/// </summary>
	public const string SkinProperty = "_SkinDye";
	public const string PrimaryDyeProperty = "_PrimaryDye";

	public bool female;
	public Transform rootBone;
	public Transform leftHand;
	public Transform rightHand;
	public GameObject[] baseChest, baseLeg, baseHelm, baseGloves, baseHair, baseHead;
	public GameObject[] baseRightWeaponPrefab, baseLeftWeaponPrefab;

	private List<Renderer> _baseSkinRenderer = new List<Renderer>();
	private GameObject[] _baseWeapons;

	private Color _currentSkin = Color.black;

	private bool _customizeMode = false;

	private Animator _animator;

	private HeroData _heroData;

	private Dictionary<int, EquipmentModel> _equipmentInst = new Dictionary<int, EquipmentModel>();

	#region properties

	public Animator Animator
	{
		get { return _animator; }
	}

	public bool CustomizeMode
	{
		get { return _customizeMode; }

		set
		{
		}
	}

	#endregion

	/// <summary>
	/// Hero data is read only when GameEngine reports itself available, so the component also
	/// starts without the engine, with _heroData left null.
	/// </summary>
	private void Awake()
	{
		if (GameEngine.IsAvailable)
		{
			var inst = GameEngine.Instance;

			if (inst != null && inst.PlayerData != null)
			{
				_heroData = inst.PlayerData.CurrentHero;
			}
		}

		_animator = GetComponent<Animator>();
		InitBaseEquipmentModel();
	}

	private void OnEnable()
	{
		if (_heroData != null)
		{
			SyncData();
		}
	}

	private void OnDisable()
	{
		if (_heroData != null)
		{
		}
	}

	private void SyncData()
	{
		if (_heroData == null)
			return;
	}

	/// <summary>
	/// Counts non-null prefabs over both arrays first so _baseWeapons is sized exactly; with none
	/// it stays null. Right-hand clones come first, then left ones, each under its hand bone or
	/// this object when that bone is unset. For right [A, null, B] and left [C], A, B and C land at
	/// indices 0, 1 and 2.
	/// </summary>
	public void InitBaseEquipmentModel()
	{
		int weaponCount = 0;
		for (int i = 0; i < baseRightWeaponPrefab.Length; ++i)
		{
			if (baseRightWeaponPrefab[i] != null)
				weaponCount++;
		}
		for (int i = 0; i < baseLeftWeaponPrefab.Length; ++i)
		{
			if (baseLeftWeaponPrefab[i] != null)
				weaponCount++;
		}
		if (weaponCount <= 0)
		{
			return;
		}
		_baseWeapons = new GameObject[weaponCount];
		int weaponIdx = 0;
		Transform p = rightHand ? rightHand : transform;
		for (int i = 0; i < baseRightWeaponPrefab.Length; ++i)
		{
			if (baseRightWeaponPrefab[i] == null)
				continue;
			GameObject weapon = GameObject.Instantiate(baseRightWeaponPrefab[i]) as GameObject;
			if (weapon)
			{
				weapon.transform.parent = p;
				weapon.transform.localPosition = Vector3.zero;
				weapon.transform.localRotation = Quaternion.identity;
				weapon.transform.localScale = Vector3.one;

				_baseWeapons[weaponIdx] = weapon;
			}
			// Advances even when the clone is not a GameObject, leaving that slot null so later
			// weapons keep their positions.
			++weaponIdx;
		}
		p = leftHand ? leftHand : transform;
		for (int i = 0; i < baseLeftWeaponPrefab.Length; ++i)
		{
			if (baseLeftWeaponPrefab[i] == null)
				continue;
			GameObject weapon = GameObject.Instantiate(baseLeftWeaponPrefab[i]) as GameObject;
			if (weapon)
			{
				weapon.transform.parent = p;
				weapon.transform.localPosition = Vector3.zero;
				weapon.transform.localRotation = Quaternion.identity;
				weapon.transform.localScale = Vector3.one;

				_baseWeapons[weaponIdx] = weapon;
			}
			++weaponIdx;
		}
	}

	public Color GetSkinDye()
	{
		return _currentSkin;
	}

	/// <summary>
	/// The same colour returns early. Renderer.material gives each renderer its own material copy,
	/// so only these renderers are tinted, not others sharing the material.
	/// </summary>
	public void SetSkin(Color skin)
	{
		if (skin == _currentSkin)
			return;

		_currentSkin = skin;
		for (int ii = _baseSkinRenderer.Count, i = 0; i < ii; ++i)
		{
			Renderer r = _baseSkinRenderer[i];
			if (r)
			{
				r.material.SetColor(SkinProperty, skin);
			}
		}
	}

	/// <summary>
	/// 验证是否有相同模型的shader
	/// </summary>
	private void VarifyRendererProperty(GameObject[] inBase, List<Renderer> ioList, string inProperty)
	{
		// Checks only the root object of each entry, and its shared material so no copy is made;
		// matches are appended without clearing ioList.
		if (inBase == null)
			return;

		for (int j = 0; j < inBase.Length; ++j)
		{
			Renderer r = inBase[j].GetComponent<Renderer>();
			if (r && r.sharedMaterial && r.sharedMaterial.HasProperty(inProperty))
			{
				ioList.Add(r);
			}
		}
	}

	private void OnDestroy()
	{
	}

	private EquipmentModel GetEquipmentInst(int inID)
	{
		if (inID == Hero_EquipmentData.InvalidID)
			return null;

		EquipmentModel outResult = null;

		return outResult;
	}
}
