/*
 * A non-negative counter identified by a chapter id, an event id and an object string, whose hash
 * is computed once in the constructor. SetValue and Increment change the value and raise
 * onStatChanged with the stat and the change. Equality and hashing both use the stored hash. The
 * Object constants are shared object strings and prefixes.
 */
using System;

public class Stat
{
    public const string ObjectAll = "all";
    public const string ObjectBuildingMaxLevel = "buildings.max_level@type=";
    public const string ObjectBuildingCount = "buildings.count@type=";
    public const string ObjectUnitID = "unit_stats@id=";
    public const string ObjectUnitTierCount = "unit_stats.count@tier=";
    public const string ObjectResearchID = "researches@id=";
    public const string ObjectChapterID = "pve_chapters@id=";


    public static readonly int ObjectAllInternalID = ObjectAll.GetHashCode();

    public event Action<Stat, int> onStatChanged;

    private int _chapterInternalID;
    private int _eventInternalID;
    private string _objectID;
    private int _value;

    private int _hashcode;
    
    public Stat(int chapterInternalID, int eventInternalID, string objectID)
    {
        _chapterInternalID = chapterInternalID;
        _eventInternalID = eventInternalID;
        _objectID = objectID;
        _value = 0;

        _hashcode = HashCode(_chapterInternalID, _eventInternalID, _objectID);

        onStatChanged = null;
    }
    
    public static int HashCode(int chapterInternalID, int eventInternalID, string objectID)
    {
        int hash = 17;
        hash = hash * 23 + chapterInternalID.GetHashCode();
        hash = hash * 23 + eventInternalID.GetHashCode();
        // The arithmetic wraps on overflow in an unchecked context, the C# default, and a null
        // objectID throws here.
        hash = hash * 23 + objectID.GetHashCode();
        return hash;
    }

    public int ChapterInternalID { get { return _chapterInternalID; } }

    public int EventInternalID { get { return _eventInternalID; } }

    public string ObjectID { get { return _objectID; } }

    public int Value { get { return _value; } }

    public void Reset()
    {
        SetValue(0);
    }

    public void SetValue(int value)
    {
        // Negative values and unchanged values are ignored. The reported change can be negative:
        // 10 to 4 raises -6, and Reset on a value of 10 raises -10.
        if (value >= 0 && _value != value)
        {
            int increment = value - _value;
            _value = value;

            if (null != onStatChanged) onStatChanged(this, increment);
        }
        else if (value < 0)
        {
        }
    }

    public void Increment(int amount)
    {
        // Only positive amounts change the value; zero and negative amounts do nothing and raise
        // no event.
        if (amount > 0)
        {
            _value += amount;
            if (null != onStatChanged) onStatChanged(this, amount);
        }
        else if (amount < 0)
        {
        }
    }

    public override int GetHashCode()
    {
        return _hashcode;
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;

        if (ReferenceEquals(this, obj))
            return true;

        if (this.GetType() != obj.GetType())
            return false;

        // Two Stat objects with matching stored hashes are treated as equal, whatever their
        // fields.
        return this.GetHashCode() == obj.GetHashCode();
    }
}
