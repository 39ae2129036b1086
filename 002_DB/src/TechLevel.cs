using System;
using System.Collections.Generic;
using DB;

/// <summary>
/// One level of a research line as the player has it: its config row and its state. Levels sort
/// by level, so a line's list runs from level 1 up.
/// </summary>
public class TechLevel : IComparable<TechLevel>
{
	public enum ResearchState
	{
		Available,
		InProgress,
		Completed,
	}

	private TechLevelData _data;
	private List<Effect> _effects;
	private List<int> _requiredBuildings;
	private List<int> _requiredTechs;
	private List<KeyValuePair<CityResourceInfo.ResourceType, int>> _costs;

	public ResearchState State;

	public TechLevel(TechLevelData data)
	{
		_data = data;
		State = ResearchState.Available;
	}

	public int InternalID
	{
		get
		{
			return _data.InternalID;
		}
	}

	public string ID
	{
		get
		{
			return _data.ID;
		}
	}

	public int Level
	{
		get
		{
			return _data.Level;
		}
	}

	public int Power
	{
		get
		{
			return _data.Power;
		}
	}

	public Tech Tech
	{
		get
		{
			Tech tech = null;
			ConfigManager.inst.DB_Techs.Techs.TryGetValue(_data.Tech_InternalID, out tech);
			return tech;
		}
	}

	/// <summary>
	/// The line's localized name; empty when the line is not in the config.
	/// </summary>
	public string Name
	{
		get
		{
			Tech tech = Tech;
			return tech == null ? string.Empty : tech.Name;
		}
	}

	public bool IsCompleted
	{
		get
		{
			return State == ResearchState.Completed;
		}
	}

	public bool IsInProgress
	{
		get
		{
			return State == ResearchState.InProgress;
		}
	}

	/// <summary>
	/// The level's benefits as research effects, made once.
	/// </summary>
	public List<Effect> Effects
	{
		get
		{
			if (_effects == null)
			{
				_effects = new List<Effect>();
				if (_data.Benefits != null)
				{
					foreach (Benefits.BenefitValuePair pair in _data.Benefits.GetBenefitsPairs())
					{
						_effects.Add(new Effect(pair.internalID, pair.value, Effect.SourceType.Research, InternalID));
					}
				}
			}
			return _effects;
		}
	}

	/// <summary>
	/// The internal ids of the buildings the level requires, made once.
	/// </summary>
	public List<int> RequiredBuildings
	{
		get
		{
			if (_requiredBuildings == null)
			{
				_requiredBuildings = new List<int>();
				if (_data.Requirements != null)
				{
					foreach (Requirements.RequireValuePair pair in _data.Requirements.RequireBuildings())
					{
						_requiredBuildings.Add(pair.internalID);
					}
				}
			}
			return _requiredBuildings;
		}
	}

	/// <summary>
	/// The internal ids of the tech levels the level requires, made once: the requirement ids that
	/// are research levels.
	/// </summary>
	public List<int> RequiredTechs
	{
		get
		{
			if (_requiredTechs == null)
			{
				_requiredTechs = new List<int>();
				if (_data.Requirements != null)
				{
					foreach (KeyValuePair<string, int> pair in _data.Requirements.requires)
					{
						int internalID = int.Parse(pair.Key);
						if (ResearchManager.inst.TechLevels.ContainsKey(internalID))
						{
							_requiredTechs.Add(internalID);
						}
					}
				}
			}
			return _requiredTechs;
		}
	}

	/// <summary>
	/// The resources the level costs, food, wood, ore and silver, zero costs included; made once.
	/// </summary>
	public List<KeyValuePair<CityResourceInfo.ResourceType, int>> Costs
	{
		get
		{
			if (_costs == null)
			{
				_costs = new List<KeyValuePair<CityResourceInfo.ResourceType, int>>();
				_costs.Add(new KeyValuePair<CityResourceInfo.ResourceType, int>(CityResourceInfo.ResourceType.FOOD, _data.Food));
				_costs.Add(new KeyValuePair<CityResourceInfo.ResourceType, int>(CityResourceInfo.ResourceType.WOOD, _data.Wood));
				_costs.Add(new KeyValuePair<CityResourceInfo.ResourceType, int>(CityResourceInfo.ResourceType.ORE, _data.Ore));
				_costs.Add(new KeyValuePair<CityResourceInfo.ResourceType, int>(CityResourceInfo.ResourceType.SILVER, _data.Silver));
			}
			return _costs;
		}
	}

	/// <summary>
	/// The research time in seconds, before research-speed benefits.
	/// </summary>
	public int Time
	{
		get
		{
			return _data.Research_Time;
		}
	}

	/// <summary>
	/// The line's localized description, under "&lt;line id&gt;_description"; empty when the line is
	/// not in the config.
	/// </summary>
	public string Desc
	{
		get
		{
			Tech tech = Tech;
			return tech == null ? string.Empty : I2.Loc.ScriptLocalization.Get(tech.ID + "_" + ResearchConst.DESCRIPTION_SUBFIX);
		}
	}

	/// <summary>
	/// True when the city's highest building of each required type is at the required level.
	/// </summary>
	public bool PlayerHasReqBuildingLevel
	{
		get
		{
			foreach (int internalID in RequiredBuildings)
			{
				BuildingInfo info = ConfigManager.inst.DB_Building.GetData(internalID);
				if (info == null || CityManager.inst.GetHighestBuildingLevelFor(info.Building_Type) < info.Building_Lvl)
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// True when each required tech level has been researched.
	/// </summary>
	public bool PlayerHasReqTechLevels
	{
		get
		{
			foreach (int internalID in RequiredTechs)
			{
				TechLevel required = ResearchManager.inst.TechLevels[internalID];
				if (ResearchManager.inst.Rank(required.Tech) < required.Level)
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// True when the required buildings and tech levels are reached; the costs are not part of it.
	/// </summary>
	public bool PlayerHasPrereqs
	{
		get
		{
			return PlayerHasReqBuildingLevel && PlayerHasReqTechLevels;
		}
	}

	/// <summary>
	/// True when the city holds each resource the level costs.
	/// </summary>
	public bool PlayerHasReqCosts
	{
		get
		{
			CityData city = DBManager.inst.DB_City.GetByUid(PlayerData.inst.uid);
			foreach (KeyValuePair<CityResourceInfo.ResourceType, int> cost in Costs)
			{
				if (city.resources.GetCurrentResource(cost.Key) < cost.Value)
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Sets the state and tells the game's listeners that it changed.
	/// </summary>
	public void SetState(ResearchState state)
	{
		State = state;
		if (GameEngine.IsAvailable)
		{
			GameEngine.Instance.events.Publish_onResearchStateChanged(new Events.ResearchStateChangedEventArgs(InternalID, state));
		}
	}

	public int CompareTo(TechLevel other)
	{
		return Level.CompareTo(other.Level);
	}
}
