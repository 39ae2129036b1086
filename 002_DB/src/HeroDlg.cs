/*
 * Drives a hero equipment screen that shows a spawned 3D hero and slides between the main menu, an
 * item inventory panel and a customization panel. Two properties map one shared 0–1 slide value
 * onto panel, hero and camera positions. Two coroutines step that value each frame, in the
 * direction the calling method sets, until an end is reached. Awake records the hero and UI 3D
 * camera start poses that serve as the value-1 end of each slide, so it has to run before any
 * slide. Customization cycles head and hair indices and sends only the changed ones to the hero
 * data on confirm, while hero stat and property events refresh the level, experience, attack and
 * defense labels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;
using UnityEngine;
using Data;

public class HeroDlg : MonoBehaviour
{
	/// <summary>
	/// The ambient color for hero in hero dialog
	/// </summary>
	[Tooltip("The ambient color for hero in hero dialog")]
	public Color ambientColor;

	/// <summary>
	/// Drag hero prefab here
	/// </summary>
	[Tooltip("Drag hero prefab here")]
	public GameObject hero;

	/// <summary>
	/// Hero position and the dialog will slide this around when we are equipping or not
	/// </summary>
	[Tooltip("Hero position and the dialog will slide this around when we are equipping or not")]
	public Transform equipHeroPosition;

	/// <summary>
	/// Hero will attach to this game object so we can spin the hero around
	/// </summary>
	[Tooltip("Hero will attach to this game object so we can spin the hero around")]
	public Transform equipHeroSpin;

	/// <summary>
	/// Hero dialog main menu
	/// </summary>
	[Tooltip("Hero dialog main menu")]
	public GameObject menuContent;

	/// <summary>
	/// Root game objects of hero equipment slots
	/// </summary>
	[Tooltip("Root game objects of hero equipment slots")]
	public GameObject heroEquipments;

	/// <summary>
	/// Item inventory dialog
	/// </summary>
	[Tooltip("Item inventory dialog")]
	public ItemInventoryDlg items;

	/// <summary>
	/// Extra dialog for Item inventory dialog in hero dialog
	/// </summary>
	[Tooltip("Extra dialog for Item inventory dialog in hero dialog")]
	public Transform itemInventoryExtraDlg;

	public UIWidget customizeContent;

	/// <summary>
	/// Hero will move to this position when the item inventory is open
	/// </summary>
	[Tooltip("Hero will move to this position when the item inventory is open")]
	public Transform heroInventoryPosition;

	/// <summary>
	/// Move the UI 3D camera here when is in customization mode
	/// </summary>
	[Tooltip("Move the UI 3D camera here when is in customization mode")]
	public Transform cameraCustomizeLocation;

	public GameObject equipButton;

	public GameObject unequipButton;

	public GameObject destroyButton;

	public UILabel heroName;
	public UILabel heroLevel;
	public UISlider heroHealth;
	public UILabel heroHealthLabel;
	public UISlider heroXP;

	public UILabel heroXPLable;

	public UILabel heroAttackLabel;
	public UILabel heroDefenseLabel;

	public ItemSlot helmSlot;
	public ItemSlot chestSlot;
	public ItemSlot legSlot;
	public ItemSlot weaponSlot;
	public ItemSlot gloveSlot;
	public ItemSlot[] accessorySlots;

	private UIManager _uiManager;

	private Color _previousAmbient;
	private bool _previousFog;

	private PlayerData _playerData;
	private HeroData _heroData;
	private HeroEquipments _heroEquipments;

	/// <summary>
	/// Local position of the inventory panel when fully hidden, which it reaches at slide value 1;
	/// with the default value, a slide value of 0.5 puts the panel at (512, 0, 0).
	/// </summary>
	public Vector3 inventoryHidePosition = new Vector3(1024.0f, 0.0f, 0.0f);

	/// <summary>
	/// Head and hair options that the customize indices point into; LoadAvailableCustomize creates
	/// them empty, and they stay null until it runs.
	/// </summary>
	private List<Hero_EquipmentData> _availableHead;
	private List<Hero_EquipmentData> _availableHair;

	// Use for quesiton button action
	private InventoryItemData _questionSource;

	// Hero position at the beginning
	// We'll use this to calculate the sliding with lerp
	private Vector3 _heroStartPosition;

	// Sliding parameters
	private float _slidingLerpPostion;

	/// <summary>
	/// Pose of the UI 3D camera captured in Awake; CustomizeLerpPosition returns the camera to this
	/// pose at value 1.
	/// </summary>
	private Vector3 _camera3DStartPos = Vector3.zero;
	private Quaternion _camera3DStartRotation = Quaternion.identity;

	/// <summary>
	/// Inventory slide: writes the clamped value to the same field CustomizeLerpPosition uses, so
	/// either getter returns the last value written by both. At 0 the inventory sits at local zero
	/// and the hero at heroInventoryPosition; at 1 the inventory is at inventoryHidePosition and
	/// the hero is back at its start position.
	/// </summary>
	public float InventoryLerpPosition
	{
		get { return _slidingLerpPostion; }
		set
		{
			_slidingLerpPostion = Mathf.Clamp01(value);

			if(items != null)
			{
				items.transform.localPosition = Vector3.Lerp(Vector3.zero, inventoryHidePosition, _slidingLerpPostion);
			}

			if(equipHeroPosition != null && heroInventoryPosition != null)
			{
				Vector3 tempPos = Vector3.Lerp(heroInventoryPosition.localPosition, _heroStartPosition, _slidingLerpPostion);
				// The hero moves only horizontally and in depth; its height stays at the start
				// height whatever the y of heroInventoryPosition is.
				tempPos.y = _heroStartPosition.y;
				equipHeroPosition.localPosition = tempPos;
			}
		}
	}

	/// <summary>
	/// Customize slide: at 0 the customize panel's left anchor is relative 1.0 and the 3D camera
	/// sits at cameraCustomizeLocation; at 1 the anchor is 2.0 and the camera is back at its Awake
	/// pose. A value of 0.5 gives anchor 1.5 and a camera halfway between. Reads _uiManager, which
	/// Awake assigns.
	/// </summary>
	public float CustomizeLerpPosition
	{
		get { return _slidingLerpPostion; }
		set
		{
			_slidingLerpPostion = Mathf.Clamp01(value);

			if(customizeContent != null)
			{
				customizeContent.leftAnchor.relative = _slidingLerpPostion + 1.0f;
			}

			if(cameraCustomizeLocation != null && _uiManager.ui3DCamera != null)
			{
				_uiManager.ui3DCamera.transform.position = Vector3.Lerp(cameraCustomizeLocation.position, _camera3DStartPos, _slidingLerpPostion);
				_uiManager.ui3DCamera.transform.rotation = Quaternion.Lerp(cameraCustomizeLocation.rotation, _camera3DStartRotation, _slidingLerpPostion);
			}
		}
	}

	/// <summary>
	/// +1 slides toward value 1 (closing), -1 slides toward 0 (opening), and 0 ends the running
	/// slide coroutine on its next step; both coroutines share this field.
	/// </summary>
	private float _slidingDirection;

	/// <summary>
	/// Sliding speed for switching between main menu and inventory
	/// </summary>
	[Tooltip("Sliding speed for switching between main menu and inventory")]
	public float slidingSpeed = 3.0f;


	/// <summary>
	/// Caches the UI manager and player data, then stores the hero's start position and the UI 3D
	/// camera pose before any slide changes them. Player data stays null when no GameEngine
	/// instance exists, and DestroyEquipmentQuestion then does nothing.
	/// </summary>
	private void Awake()
	{
		_uiManager = UIManager.inst;
		GameEngine engine = GameEngine.Instance;

		if (engine != null)
		{
			_playerData = engine.PlayerData;
		}

		if (equipHeroPosition != null)
		{
			_heroStartPosition = equipHeroPosition.localPosition;
		}

		if (_uiManager.ui3DCamera != null)
		{
			_camera3DStartPos = _uiManager.ui3DCamera.transform.position;
			_camera3DStartRotation = _uiManager.ui3DCamera.transform.rotation;
		}
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
	}

	// Use this for initialization
	private void Start()
	{
		// Spawns the hero under the spin pivot with an identity local transform, then puts it and
		// all of its children on the UI3D layer.
		if (hero != null)
		{
			GameObject spawnedHero = Instantiate(hero) as GameObject;

			if (spawnedHero != null)
			{
				spawnedHero.transform.parent = equipHeroSpin;
				spawnedHero.transform.localScale = Vector3.one;
				spawnedHero.transform.localPosition = Vector3.zero;
				spawnedHero.transform.localRotation = Quaternion.identity;
				spawnedHero.layer = LayerMask.NameToLayer("UI3D");
				NGUITools.SetChildLayer(spawnedHero.transform, spawnedHero.layer);

				_heroEquipments = spawnedHero.GetComponent<HeroEquipments>();

				if(_heroEquipments != null && _heroEquipments.Animator != null)
				{
					// Puts the spawned hero's animator into its UI idle state.
					_heroEquipments.Animator.SetBool(Actor.uiIdleHash, true);
				}
			}
		}

		if (itemInventoryExtraDlg != null && items != null)
		{
			// Parenting the extra panel to the inventory makes it follow the inventory's slide.
			itemInventoryExtraDlg.parent = items.transform;
			itemInventoryExtraDlg.localPosition = Vector3.zero;
		}
	}

	private void SyncData()
	{
	}

	private void SetupEquipmentSlot(ItemSlot inSlot, InventoryItemData inEquipment)
	{
	}

	public void ShowQuestionButton(InventoryItemData inEquipment, bool inShowEquipButton, bool inShowUnequipButton, bool inShowDestroyButton)
	{
	}

	public void Equip()
	{
	}

	public void Unequip()
	{
	}

	public void DestroyEquipmentQuestion()
	{
		// Without a selected item or player data there is nothing to ask about, so no popup opens.
		if (_questionSource == null || _playerData == null)
		{
			return;
		}

		UIManager uiManager = UIManager.inst;
		string popupName = "DoubleButtonPopup";

		DoubleButtonPopup.Parameter popupParam = new DoubleButtonPopup.Parameter();

		// The flags are OR-ed together to enable the title, description, both buttons, close
		// button and icon on the popup.
		popupParam.setType = DoubleButtonPopup.SetType.Title | DoubleButtonPopup.SetType.Description
			| DoubleButtonPopup.SetType.LeftButton | DoubleButtonPopup.SetType.RightButton
			| DoubleButtonPopup.SetType.CloseButton | DoubleButtonPopup.SetType.Icon;
		popupParam.title = "Are you sure wnat wnatto destroy?";
		popupParam.leftButtonText = "Confirm";
		// Confirm runs ConfirmDestroyEquipment; Cancel has no handler.
		popupParam.leftButtonClickEvent = ConfirmDestroyEquipment;
		popupParam.rightButtonText = "Cancel";
		popupParam.rightButtonClickEvent = null;

		uiManager.OpenPopup(popupName, popupParam);
	}

	private void ConfirmDestroyEquipment()
	{
	}

	public void CloseDlg()
	{
		gameObject.SetActive(false);
	}

	public void CloseInventory()
	{
		// The direction is set before the coroutine starts because the coroutine reads it on its
		// first step; the slide ends at value 1, where the menu comes back and the inventory is
		// hidden.
		_slidingDirection = 1.0f;
		ShowQuestionButton(null, false, false, false);

		StartCoroutine(SlidingInventory());
	}

	public void OpenInventory()
	{
		// The menu is hidden and the inventory shown at once, then the slide runs toward 0 to
		// bring the inventory in and move the hero to heroInventoryPosition.
		if(menuContent != null)
		{
			menuContent.SetActive(false);
		}

		if(items != null)
		{
			items.gameObject.SetActive(true);
		}

		_slidingDirection = -1.0f;
		ShowQuestionButton(null, false, false, false);

		StartCoroutine(SlidingInventory());
	}

	/// <summary>
	/// Each frame adds direction × slidingSpeed × deltaTime to the slide value; at speed 3 a full
	/// slide from 0 to 1 takes about a third of a second. The clamp in the setter lets the end
	/// tests reach exactly 0 or 1.
	/// </summary>
	private IEnumerator SlidingInventory()
	{
		while (true)
		{
			if (_slidingDirection > 0.0f)
			{
				if(items != null)
				{
					float newPos = _slidingLerpPostion + _slidingDirection * slidingSpeed * Time.deltaTime;

					InventoryLerpPosition = newPos;

					if (InventoryLerpPosition >= 1.0f)
					{
						// Closing is done: reset the direction, show the menu again and deactivate
						// the inventory.
						_slidingDirection = 0.0f;

						if (menuContent != null)
						{
							menuContent.SetActive(true);
						}

						items.gameObject.SetActive(false);

						break;
					}
				}
			}

			else if (_slidingDirection < 0.0f)
			{
				if(items != null)
				{
					float newPos = _slidingLerpPostion + _slidingDirection * slidingSpeed * Time.deltaTime;

					InventoryLerpPosition = newPos;

					if (InventoryLerpPosition <= 0.0f)
					{
						// Opening is done: stop and leave the inventory visible.
						_slidingDirection = 0.0f;

						break;
					}
				}
			}

			else
			{
				// A zero direction means no slide was requested, so the coroutine ends at once.
				break;
			}

			yield return null;
		}
	}

	public void OpenCustomize()
	{
	}

	public void ConfirmCustomize()
	{
		// Slide back toward 1 to leave customize mode.
		_slidingDirection = 1.0f;

		// Only indices that differ from the committed ones are sent, and the committed index is
		// updated first so that later comparisons use the new value. An index equal to
		// InvalidCustomizeIndex sends null instead of a list entry.
		if (_originalHeadIndex != _currentHeadIndex)
		{
			_originalHeadIndex = _currentHeadIndex;
			_heroData.SendSetHead(_currentHeadIndex == InvalidCustomizeIndex ? null : _availableHead[_currentHeadIndex]);
		}

		if (_originalHairIndex != _currentHairIndex)
		{
			_originalHairIndex = _currentHairIndex;
			_heroData.SendSetHair(_currentHairIndex == InvalidCustomizeIndex ? null : _availableHair[_currentHairIndex]);
		}

		if(_heroEquipments != null)
		{
			// Turns customize mode off on the spawned hero before the camera slides back.
			_heroEquipments.CustomizeMode = false;
		}

		StartCoroutine(SlidingCustomize());
	}

	public void CancelCustomize()
	{
		
	}

	/// <summary>
	/// Steps the value the same way as SlidingInventory but drives CustomizeLerpPosition; at 1 it
	/// shows the menu and the equipment slot root and hides the customize panel.
	/// </summary>
	private IEnumerator SlidingCustomize()
	{
		while (true)
		{
			if (_slidingDirection > 0.0f)
			{
				if (customizeContent != null)
				{
					float newPos = _slidingLerpPostion + _slidingDirection * slidingSpeed * Time.deltaTime;

					CustomizeLerpPosition = newPos;

					if (CustomizeLerpPosition >= 1.0f)
					{
						_slidingDirection = 0.0f;

						if (menuContent != null)
						{
							menuContent.SetActive(true);
						}

						if(heroEquipments != null)
						{
							heroEquipments.SetActive(true);
						}

						customizeContent.gameObject.SetActive(false);

						break;
					}
				}
			}

			else if (_slidingDirection < 0.0f)
			{
				if (customizeContent != null)
				{
					float newPos = _slidingLerpPostion + _slidingDirection * slidingSpeed * Time.deltaTime;

					CustomizeLerpPosition = newPos;

					if (CustomizeLerpPosition <= 0.0f)
					{
						_slidingDirection = 0.0f;

						break;
					}
				}
			}

			else
			{
				break;
			}

			yield return null;
		}
	}

	/// <summary>
	/// Index meaning nothing is selected; the head and hair cycles pass through it between the last
	/// and the first entry.
	/// </summary>
	public const int InvalidCustomizeIndex = -1;

	private int _originalHeadIndex = InvalidCustomizeIndex;
	private int _currentHeadIndex = InvalidCustomizeIndex;
	private int _originalHairIndex = InvalidCustomizeIndex;
	private int _currentHairIndex = InvalidCustomizeIndex;

	/// <summary>
	/// Cycles -1, 0, …, Count-1 and back to -1; with 3 heads, index 2 becomes 3, which wraps to -1.
	/// An empty list keeps the index at -1.
	/// </summary>
	public void NextHead()
	{
		++_currentHeadIndex;

		if(_currentHeadIndex >= _availableHead.Count)
		{
			_currentHeadIndex = InvalidCustomizeIndex;
		}
	}

	/// <summary>
	/// Reverse cycle: -1 steps to -2, which wraps to Count-1; with an empty list that is again -1.
	/// </summary>
	public void PreviousHead()
	{
		--_currentHeadIndex;

		if (_currentHeadIndex < InvalidCustomizeIndex)
		{
			_currentHeadIndex = _availableHead.Count - 1;
		}
	}

	/// <summary>
	/// Same cycle as NextHead, over the hair list.
	/// </summary>
	public void NextHair()
	{
		++_currentHairIndex;

		if (_currentHairIndex >= _availableHair.Count)
		{
			_currentHairIndex = InvalidCustomizeIndex;
		}
	}

	/// <summary>
	/// Same reverse cycle as PreviousHead, over the hair list.
	/// </summary>
	public void PreviousHair()
	{
		--_currentHairIndex;

		if (_currentHairIndex < InvalidCustomizeIndex)
		{
			_currentHairIndex = _availableHair.Count - 1;
		}
	}

	private bool OnItemClick(long inItemID)
	{
		return true;
	}

	/// <summary>
	/// Clicking any equipment slot opens the inventory.
	/// </summary>
	private void OnItemSlotClick(ItemSlot inItemSlot)
	{
		OpenInventory();
	}

	private void OnDataSetAccessory(InventoryItemData inEquipment, int inSlot)
	{
		// inSlot indexes accessorySlots directly, so it must be within the array's length.
		SetupEquipmentSlot(accessorySlots[inSlot], inEquipment);
	}

	private void OnHeroStatChanged(Events.HeroStatChangedArgs args)
	{
		// Events for other heroes are ignored.
		if(args.HeroID == _heroData.ID)
		{
			if(args.Stat == Events.HeroStat.Level)
			{
				heroLevel.text = args.NewValue.ToString();
			}

			else if(args.Stat == Events.HeroStat.Experience)
			{
				if(heroXP != null)
				{
					// The bar is the hero's experience divided by the requirement looked up for
					// the current level; 150 of 300 gives 0.5 and the label "150/300".
					heroXP.value = (float)_heroData.Experience/(float)ConfigManager.inst.DB_Hero_Point[_heroData.Level].ExperienceRequired;
				}

				if(heroXPLable != null)
				{
					heroXPLable.text = string.Format("{0}/{1}", _heroData.Experience, ConfigManager.inst.DB_Hero_Point[_heroData.Level].ExperienceRequired);
				}
			}
		}
	}

	private void OnPropertyValueChanged(Events.PropertyValueChangedArgs args)
	{
		// Only attack and defense changes are handled; each label shows the hero's effective bonus
		// for the property's percent key (its ID plus Property.PERCENT) under all conditions.
		if (args.PropertyID.Equals(Property.HERO_ATTACK))
		{
			if(heroAttackLabel != null)
			{
				heroAttackLabel.text = string.Format("{0}", Property.EffectiveBonus(Property.HERO_ATTACK + Property.PERCENT, _heroData.ID, Effect.ConditionType.all));
			}
		}

		else if (args.PropertyID.Equals(Property.HERO_DEFENSE))
		{
			if(heroDefenseLabel != null)
			{
				heroDefenseLabel.text = string.Format("{0}", Property.EffectiveBonus(Property.HERO_DEFENSE + Property.PERCENT, _heroData.ID, Effect.ConditionType.all));
			}
		}
	}

	private void LoadAvailableCustomize()
	{
		// Loads only once; later calls return because the head list already exists.
		if (_availableHead != null)
		{
			return;
		}

		_availableHead = new List<Hero_EquipmentData>();
		_availableHair = new List<Hero_EquipmentData>();
	}
}
