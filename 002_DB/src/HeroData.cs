/*
 * Holds one hero's ID, experience-derived level, name, portrait, troop and unit state, and raises
 * engine events when these change. Experience goes through SetExperience, which recomputes level
 * from the hero point table and publishes the difference between the two levels' configured power.
 * LoadHeroData fills the fields from a hashtable without the experience event, though the name and
 * portrait setters still send their information events.
 */
using UnityEngine;
using System;
using System.Collections;
using SimpleJSON;
using DB;

public class HeroData
{
	public delegate void OnDataSetAccessory(InventoryItemData inEquipment, int inSlot);

	/// <summary>
	/// Invalid ID.
	/// </summary>
	public const int InvalidID = 0;

	public const int AccessorySlots = 3;

	public const int InvalidAccessorySlot = -1;

	#region Xml Constants
	public const string HeroClassString = "hero";
	#endregion

	#region Private members

	private int _id;
	private int _level;
	private int _experience;
	private Properties _properties;
	private string _heroName;

	private int _heroPortraitIndex;
	private long _troopId;
	private UnitState _state = UnitState.guarding;

	#endregion

	#region Constructor

	/// <summary>
	/// Private so instances come only from CreateHeroData; Properties is keyed by the same ID.
	/// </summary>
	private HeroData(int inID)
	{
		_id = inID;
		_properties = new Properties(_id);
	}

	#endregion

	/// <summary>
	/// Every assignment, even of the same name, sends an Information stat event.
	/// </summary>
	public string heroName
	{
		get { return _heroName; }
		set
		{
			_heroName = value;
			GameEngine.Instance.events.Send_OnHeroStatChanged(new Events.HeroStatChangedArgs(ID, Events.HeroStat.Information, 0, 0));
		}
	}

	public int heroPortraitIndex
	{
		get { return _heroPortraitIndex; }
		set
		{
			_heroPortraitIndex = value;
			GameEngine.Instance.events.Send_OnHeroStatChanged(new Events.HeroStatChangedArgs(ID, Events.HeroStat.Information, 0, 0));
		}
	}

	public int ID
	{
		get { return _id; }
		private set { _id = value; }

	}

	#region Level Management
	public int Level{ get { return _level; } }

	/// <summary>
	/// Reads the hero row of the unit statistics table for that level; a missing row counts as zero
	/// power.
	/// </summary>
	int PowerForLevel(int level)
	{
		int power = 0;
		Unit_StatisticsInfo unitInfo = ConfigManager.inst.DB_Unit_Statistics.GetData(HeroClassString, level);
		if (unitInfo != null)
		{
			power = unitInfo.Power;
		}
		return power;
	}

	#endregion
	#region Experience Management
	/// <summary>
	/// Total experience
	/// </summary>
	/// <value>The experience.</value>
	public int Experience
	{
		get { return _experience; }
		// The assigned value is first adjusted by the hero's XP bonus property, so reading it back
		// may differ from what was assigned.
		set { SetExperience((int)Property.EffectiveValue(value, Property.XP_BONUS, _id, Effect.ConditionType.all), true); }
	}

	void SetExperience(int experience, bool sendEvent)
	{
		// Runs for any non-negative change, and for zero even when already zero, so loading a zero
		// total still recomputes the level. Negative values and unchanged positive values are
		// ignored: 100 to 100 does nothing, 0 to 0 runs.
		if ((experience != _experience && experience >= 0) || experience == 0)
		{
			int oldXp = _experience;
			_experience = experience;
			int oldLevel = _level;
			int newLevel = ConfigManager.inst.DB_Hero_Point.LevelForXP(_experience);
			// True for any level change, so a drop also publishes a power delta, then negative.
			// Level 2 with power 50 rising to level 3 with power 80 publishes 30.
			bool levelIncreased = (newLevel != oldLevel);
			if (levelIncreased)
			{
				_level = newLevel;
				GameEngine.Instance.events.Publish_onPowerIncreased(PowerForLevel(newLevel) - PowerForLevel(oldLevel));
			}
			if (sendEvent)
			{
				GameEngine.Instance.events.Send_OnHeroStatChanged(new Events.HeroStatChangedArgs(_id, Events.HeroStat.Experience, oldXp, experience));
				if (levelIncreased)
				{
					GameEngine.Instance.events.Send_OnHeroStatChanged(new Events.HeroStatChangedArgs(_id, Events.HeroStat.Level, oldLevel, newLevel));
				}
			}
		}
	}
	#endregion

	public long troopId
	{
		get { return _troopId; }
		set
		{
			SetTroops(value);
		}
	}

	void SetTroops(long newTroopId)
	{
		_troopId = newTroopId;
	}

	public static HeroData CreateHeroData(int inID)
	{
		// ID 0 is reserved as invalid and yields null.
		if (inID == InvalidID)
			return null;

		return new HeroData(inID);
	}

	public Properties Properties
	{
		get { return _properties; }
	}

	public UnitState State
	{
		get { return _state; }
		set
		{
			// Sends the event only on an actual change, carrying the old and new state.
			if (_state != value)
			{
				UnitState oldState = _state;
				_state = value;
				GameEngine.Instance.events.Send_OnHeroStateChanged(new Events.HeroStateChangedArgs(_id, oldState, _state));
			}
		}
	}

	public void LoadHeroData(Hashtable inHashTable)
	{
		if (inHashTable == null)
			return;

		// Stored without the XP bonus and without events; a missing key throws on conversion.
		int xp = int.Parse(inHashTable["xp"].ToString());
		SetExperience(xp, false);

		heroName = inHashTable["name"].ToString();
		heroPortraitIndex = System.Convert.ToInt32(inHashTable["icon"]);
	}

	///数据
	public InventoryItemData GetAccessory(int inSlot)
	{
		return null;
	}

	public int GetAccessorySlot(InventoryItemData inAccessory)
	{
		return InvalidAccessorySlot;
	}

	public int GetFreeAccessorySlot()
	{
		return InvalidAccessorySlot;
	}

	/// <summary>
	/// 数据发生交换时
	/// </summary>
	/// <returns><c>true</c>, if set accessory was received, <c>false</c> otherwise.</returns>
	public bool ReceivedSetAccessory(InventoryItemData inAccessory, int inSlot)
	{
		return true;
	}

	public bool SendSwapAccessory(int inSlot, InventoryItemData inAccessoryInInventory)
	{
		return false;
	}

	public void LoaclSwapAccessory(int slot1, int slot2)
	{
	}

	public void OnEquipmentDataChanged(long itemId)
	{
	}

	public void SendSetHead(Hero_EquipmentData inHeadData)
	{
	}

	public void SendSetHair(Hero_EquipmentData inHairData)
	{
	}

	private void RemoveEquipmentEffects(long itemID, bool debug = true)
	{
	}

	private void RemoveEquipmentSetEffects(long itemID, bool debug = true)
	{
	}
}
