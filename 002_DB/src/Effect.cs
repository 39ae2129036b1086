/*
 * An immutable modifier to one property, tagged with where it came from and the troop states in
 * which it applies; only Owner can change after construction. The property definition is looked up
 * in ConfigManager on each access. FormattedModifier renders the value according to that
 * definition's format. Sorting a list of effects groups them by source.
 */
using System;
using UnityEngine;


public class Effect : IComparable<Effect>
{
    [Flags]
    public enum ConditionType
    {
        marching = 1 << 0,
        rallying = 1 << 1,
        occupying = 1 << 2,
        gathering = 1 << 3,
        guarding = 1 << 4,
        captive = 1 << 5,

        /// <summary>
        /// Composite masks: attacking is 3 (bits 0 and 1), defending is 60 (bits 2 to 5) and all is
        /// 63.
        /// </summary>
        attacking = marching | rallying,
        defending = occupying | gathering | guarding | captive,
        all = defending | attacking
    }

    [Flags]
    public enum SourceType
    {
        Item = 1 << 0,
        Gem = 1 << 1,
        Set = 1 << 2,
        Buff = 1 << 3,
        Skill = 1 << 4,
        Research = 1 << 5,
        Building = 1 << 6,
        VIP = 1 << 7,
        Level = 1 << 8,
        Rank = 1 << 9,
        Setting = 1 << 10,

        /// <summary>
        /// All sets bits 0 to 10, which is 2047.
        /// </summary>
        All = Item | Gem | Set | Buff | Skill | Research | Building | VIP | Level | Rank | Setting
    }

    private readonly int _propertyInternalID;
    private readonly float _modifier;
    private readonly SourceType _source;
    private readonly long _sourceID;
	private int _owner;
    private readonly ConditionType _condition;

    public string Name { get { return Property == null ? "n/a" : Property.Name; } }
    public int PropertyInternalID { get { return _propertyInternalID; } }
    /// <summary>
    /// Read from ConfigManager.inst.DB_Properties on every access, not cached.
    /// </summary>
    public PropertyDefinition Property { get { return ConfigManager.inst.DB_Properties[_propertyInternalID]; } }
    public float Modifier { get { return _modifier; } }
    public string FormattedModifier
    {
        get
        {
            if (Property == null)
                return "n/a";
            if (Property.Format == PropertyDefinition.FormatType.Percent)
            {
                // Positive values get a leading plus: 0.125 formats as about 12.5 with the
                // culture's percent sign and a + in front. Zero and negative values print without
                // the plus.
                if(Modifier > 0)
                    return string.Format("+{0:P1}", Modifier);
                return string.Format("{0:P1}", Modifier);
            }
            if (Property.Format == PropertyDefinition.FormatType.Seconds)
            {
                if(Modifier > 0)
                    return string.Format("+{0}s", Modifier);
                return string.Format("{0}s", Modifier);
            }
            if (Property.Format == PropertyDefinition.FormatType.Boolean)
                return string.Format("{0}", Modifier > 0);

            return string.Format("+{0}", Modifier);
        }
    }
    public long SourceID { get { return _sourceID; } }
    public SourceType Source { get { return _source; } }
    public ConditionType Condition { get { return _condition; } }
	public int Owner { get { return _owner; } set{ _owner = value; } }

    public Effect(int propertyInternalID, float modifier, SourceType source, long sourceID, int owner, ConditionType condition)
    {
        _propertyInternalID = propertyInternalID;
        _modifier = modifier;
        _sourceID = sourceID;
        _source = source;
        _owner = owner;
        _condition = condition;
    }

    /// <summary>
    /// The shorter constructors default owner to 0 and condition to all.
    /// </summary>
    public Effect(int propertyInternalID, float modifier, SourceType source, long sourceID, int owner)
        : this(propertyInternalID, modifier, source, sourceID, owner, ConditionType.all) {}

    public Effect(int propertyInternalID, float modifier, SourceType source, long sourceID)
        : this(propertyInternalID, modifier, source, sourceID, 0, ConditionType.all) {}


    public int CompareTo(Effect other)
    {
        // Compares only the Source flag values, so Item (1) sorts before Gem (2) and so on. Any
        // effect sorts after null, and equal sources compare as 0.
        return other == null ? 1 : Source.CompareTo(other.Source);
    }
}
