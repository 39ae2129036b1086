using System;
using System.Collections.Generic;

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
