/*
 * Pairs a unit-statistics definition with a unit count. The constructor that takes a definition
 * derives a class name by matching substrings of the definition ID. UpdateGarrison, called by
 * EnterCity and LeaveCity, adds or removes the count from the city's tier-one troop totals, and
 * GatherCapacity works out carrying capacity from the definition, the count and hero effects.
 */
namespace PVE
{
	public class Unit
	{
		public Unit( string className, int level, int count )
		{
			_class = className;
			_count = count;
			// Here the class is supplied directly, and the definition is looked up by class and
			// level.
			_definition = ConfigManager.inst.DB_Unit_Statistics.GetData( _class, level );
		}
		
		public Unit( string id, int count ) : this( ConfigManager.inst.DB_Unit_Statistics.GetData( id ), count )
		{ }
		
		public Unit( Unit_StatisticsInfo unitDef, int count )
		{
			// The order of the checks matters: IDs containing a defense_ prefix are tested before
			// plain infantry, cavalry and ranged, because "defense_vsinfantry" also contains
			// "infantry". If no substring matches, _class stays null.
			if( unitDef.ID.Contains( "defense_vsinfantry" ) )	   _class = "defense_vsinfantry";
			else if( unitDef.ID.Contains( "defense_vscavalry" ) )   _class = "defense_vscavalry";
			else if( unitDef.ID.Contains( "defense_vsranged" ) )	_class = "defense_vsranged";
			else if( unitDef.ID.Contains( "defense_vsartilleryclose" ) ) _class = "defense_vsartilleryclose";
			else if( unitDef.ID.Contains( "infantry" ) )		_class = "infantry";
			else if( unitDef.ID.Contains( "cavalry" ) )		 _class = "cavalry";
			else if( unitDef.ID.Contains( "ranged" ) )		  _class = "ranged";
			else if( unitDef.ID.Contains( "mage" ) )			_class = "mage";
			else if( unitDef.ID.Contains( "siege" ) )		   _class = "siege";
			else if( unitDef.ID.Contains( "hero" ) )			_class = "hero";
			else if( unitDef.ID.Contains( "boss" ) )			_class = "boss";

			_count = count;
			_definition = unitDef;		
		}
	
		// Accessors
		public string Class 
		{ 
			get{ return _class; } 
		}
		
		public Unit_StatisticsInfo Definition
		{ 
			get { return _definition; } 
		}

		public int Count
		{ 
			get { return _count; }
			set { _count = value; }
		}
	
		public void EnterCity()
		{
			UpdateGarrison( _count );
		}
		
		public void LeaveCity()
		{
			// Removes the same number of troops that EnterCity added.
			UpdateGarrison( -_count );
		}

		public void UpdateGarrison(int amount)
		{
			// Only definitions of type "basic" change the garrison. The first matching substring
			// in the ID picks which _t1 troop key is offset by amount, which may be negative.
			if ( _definition.Type.Equals("basic") )
			{
				if ( _definition.ID.Contains( "infantry" ) )
					GameEngine.Instance.PlayerData.CityData.OffsetTroopTypeCount("infantry_t1",amount);
				else if ( _definition.ID.Contains( "cavalry" ) )
					GameEngine.Instance.PlayerData.CityData.OffsetTroopTypeCount("cavalry_t1",amount);
				else if( _definition.ID.Contains( "ranged" ) )
					GameEngine.Instance.PlayerData.CityData.OffsetTroopTypeCount("ranged_t1",amount);
				else if ( _definition.ID.Contains( "mage" ) )
					GameEngine.Instance.PlayerData.CityData.OffsetTroopTypeCount("mage_t1",amount);
				else if ( _definition.ID.Contains( "siege" ) )
					GameEngine.Instance.PlayerData.CityData.OffsetTroopTypeCount("siege_t1",amount);
			}
		}

		public int GatherCapacity(int heroID = 0)
		{
			return GatherCapacity(_definition, _count, heroID);
		}

		/// <summary>
		/// Multiplies the count by the effective per-unit capacity and truncates to int. For
		/// example, 100 units at 2.5 give 250, and 3 units at 2.5 give 7. A null or non-basic
		/// definition, or an ID with none of the listed substrings, gives 0.
		/// </summary>
		public static int GatherCapacity(Unit_StatisticsInfo unitDef, int unitCount, int heroID)
		{
            if (null != unitDef && unitDef.Type.Equals("basic"))
			{
                if (unitDef.ID.Contains("infantry"))
                    return (int)(unitCount * Property.EffectiveValue(unitDef.GatherCapacity, Property.INFANTRY_LOAD, heroID, Effect.ConditionType.all));
                else if( unitDef.ID.Contains("cavalry"))
                    return (int)(unitCount * Property.EffectiveValue(unitDef.GatherCapacity, Property.CAVALRY_LOAD, heroID, Effect.ConditionType.all));
                else if( unitDef.ID.Contains("ranged"))
                    return (int)(unitCount * Property.EffectiveValue(unitDef.GatherCapacity, Property.RANGED_LOAD, heroID, Effect.ConditionType.all));
                else if( unitDef.ID.Contains("mage"))
                    return (int)(unitCount * Property.EffectiveValue(unitDef.GatherCapacity, Property.ARTYCLOSE_LOAD, heroID, Effect.ConditionType.all));
                else if( unitDef.ID.Contains("siege"))
                    return (int)(unitCount * Property.EffectiveValue(unitDef.GatherCapacity, Property.ARTYFAR_LOAD, heroID, Effect.ConditionType.all));
			}

			return 0;
		}
	
		private string _class;
        private int _count;
        private Unit_StatisticsInfo _definition;
	}
}
