/*
 * Carries UI and game notifications between systems as C# events, each with a matching method that
 * raises it. The arg classes cannot change once built, so every listener sees the same values.
 * Raising an event with no listener does nothing, because each method checks the event for null
 * first.
 */
using System;
using System.Collections;

/// <summary>
/// The game's event hub, held by GameEngine.Instance.events: each Publish_/Send_ call raises its event
/// for whoever listens at that moment.
/// </summary>
public class Events
{
	public enum PlayerStat
	{
		Power
	}

	public enum HeroStat
	{
		Information,
		Experience,
		Level
	}

	/// <summary>
	/// Only Power is reported, and it is reported as a change rather than a new total.
	/// </summary>
	public class PlayerStatChangedArgs
	{
		public PlayerStatChangedArgs(PlayerStat stat, double delta)
		{
			Stat = stat;
			Delta = delta;
		}

		public PlayerStat Stat { get; private set; }

		public double Delta { get; private set; }
	}

	public class HeroStatChangedArgs
	{
		public HeroStatChangedArgs(int heroID, HeroStat stat, double oldValue, double newValue)
		{
			HeroID = heroID;
			Stat = stat;
			NewValue = newValue;
			// The old value itself is not kept, only the difference: old 120 and new 150 give
			// NewValue 150 and Delta 30.
			Delta = newValue - oldValue;
		}

		public int HeroID { get; private set; }

		public HeroStat Stat { get; private set; }

		public double NewValue { get; private set; }

		public double Delta { get; private set; }
	}

	/// <summary>
	/// Both ends of the transition are kept, unlike the stat args, which keep only the new value
	/// and the delta.
	/// </summary>
	public class HeroStateChangedArgs
	{
		public HeroStateChangedArgs(int heroID, UnitState oldState, UnitState newState)
		{
			HeroID = heroID;
			OldState = oldState;
			NewState = newState;
		}

		public int HeroID { get; private set; }

		public UnitState OldState { get; private set; }

		public UnitState NewState { get; private set; }
	}

	public class ResearchStateChangedEventArgs
	{
		public ResearchStateChangedEventArgs(int internalID, TechLevel.ResearchState state)
		{
			InternalID = internalID;
			State = state;
		}

		public int InternalID { get; private set; }

		public TechLevel.ResearchState State { get; private set; }
	}

	public class PropertyValueChangedArgs
	{
		public PropertyValueChangedArgs(string propertyID)
		{
			PropertyID = propertyID;
		}

		public string PropertyID { get; private set; }
	}

	/// <summary>
	/// Listeners attach with += and detach with -=. Code outside this class cannot raise these
	/// events; only the methods below can.
	/// </summary>
	public event Action<CityManager.ResourceTypes> onResourceClicked;
	public event Action<ShopStaticInfo, double, double> onItemClicked;
	public event Action<string, int> OnResourceCapacityChanged;
	public event Action<string> OnCityRenamed;
	public event Action<PlayerStatChangedArgs> onPlayerStatChanged;
	public event Action<HeroStatChangedArgs> onHeroStatChanged;
	public event Action<HeroStateChangedArgs> onHeroStateChanged;
	public event Action<ResearchStateChangedEventArgs> onResearchStateChanged;
	public event Action<CityManager.ResourceTypes, int> onUseAddResourceItem;
	public event Action onBoostButton;
	/// <summary>
	/// The two receive events pass a mail table plus a flag; onUpdateMail passes only the table.
	/// </summary>
	public event Action<Hashtable, bool> onReceiveMail;
	public event Action<Hashtable, bool> onReceiveFavMail;
	public event Action<Hashtable> onUpdateMail;

	public void Publish_onCityHUDResourceClicked(CityManager.ResourceTypes type)
	{
		if (onResourceClicked != null)
			onResourceClicked(type);
	}

	/// <summary>
	/// Wraps the delta as a Power stat change, with a new args object for each call.
	/// </summary>
	public void Publish_onPowerIncreased(double delta)
	{
		if (onPlayerStatChanged != null)
			onPlayerStatChanged(new PlayerStatChangedArgs(PlayerStat.Power, delta));
	}

	/// <summary>
	/// Forwards the caller's args as they are, so the caller builds the HeroStatChangedArgs and its
	/// Delta.
	/// </summary>
	public void Send_OnHeroStatChanged(HeroStatChangedArgs args)
	{
		if (onHeroStatChanged != null)
			onHeroStatChanged(args);
	}

	public void Send_OnHeroStateChanged(HeroStateChangedArgs args)
	{
		if (onHeroStateChanged != null)
			onHeroStateChanged(args);
	}

	public void Publish_onResearchStateChanged(ResearchStateChangedEventArgs args)
	{
		if (onResearchStateChanged != null)
			onResearchStateChanged(args);
	}

	public void Publish_onUseAddResourceItem(CityManager.ResourceTypes type, int count)
	{
		if (onUseAddResourceItem != null)
			onUseAddResourceItem(type, count);
	}

	public void Publish_OnBoostButton()
	{
		if (onBoostButton != null)
			onBoostButton();
	}

	/// <summary>
	/// isNew is passed through unchanged, and listeners receive the same mail table, not a copy.
	/// </summary>
	public void Publish_OnReceiveMail(Hashtable mail, bool isNew)
	{
		if (onReceiveMail != null)
			onReceiveMail(mail, isNew);
	}

	public void Publish_OnReceiveFavMail(Hashtable mail, bool isNew)
	{
		if (onReceiveFavMail != null)
			onReceiveFavMail(mail, isNew);
	}

	public void Publish_OnUpdateMail(Hashtable mail)
	{
		if (onUpdateMail != null)
			onUpdateMail(mail);
	}
}
