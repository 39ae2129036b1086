/*
 * Builds a lookup table of stat events from a parsed table whose headers row gives column
 * positions and whose other keys are integer internal ids. BuildDB clears the table, checks each
 * layer of the input, then turns every numbered row into an EventData holding its internal id and
 * the string from the id column. Add keeps two dictionaries in step, one by internal id and one by
 * string id, and also registers each event with ConfigManager. Lookups go through Contains,
 * TryGetEvenData or the indexers, which return null for unknown ids.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventData
{
    private int _internalID;
    private string _ID;

    public EventData(int internalID, string ID)
    {
        _internalID = internalID;
        _ID = ID;
    }

    public int InternalID { get { return _internalID; } }
    public string ID { get { return _ID; } }
}

public class StatEvents
{
    public const string UnitTrained = "event_unit_trained";
    public const string UnitKilled = "event_unit_killed";
    public const string UnitLost = "event_unit_lost";
    public const string UnitHealed = "event_unit_healed";
    public const string UnitDismissed = "event_unit_dismissed";
    public const string BuildingBuilt = "event_building_built";
    public const string BuildingRemoved = "event_building_removed";
    public const string ResourceGathered = "event_resource_gathered";
    public const string ResourceRewarded = "event_resource_rewarded";
    public const string ResourceProduced = "event_resource_produced";
    public const string ResourceBought = "event_resource_bought";
    public const string ResearchFinished = "event_research_finished";
    public const string BattleWon = "event_battle_won";
    public const string BattleLost = "event_battle_lost";
    public const string ChapterCompleted = "event_chapter_completed";
    public const string ChapterFailed = "event_chapter_failed";
    /// <summary>
    /// Both indexes hold the same events; _eventIDs maps a string id to the key used in _events.
    /// </summary>
    private Dictionary<int, EventData> _events = new Dictionary<int, EventData>();
    private Dictionary<string, int> _eventIDs = new Dictionary<string, int>();

    public void BuildDB(object res)
    {
        Clear();
        if(res == null)
        {
            Debug.LogError(string.Format("Missing resource file {0}", "stats.json"));
            return;
        }

        Hashtable table = res as Hashtable;
        if(table == null)
        {
            D.error("{0} load error - invalid hashtable", new object[] { this.GetType() });
            return;
        }
		
        // The headers row only supplies column positions; it is removed before the loop so every
        // remaining key is read as a row.
        ArrayList headers = table["headers"] as ArrayList;
        if(headers == null)
        {
            D.error("{0} load error - invalid header hashtable", new object[] { this.GetType() });
            return;
        }

        int internalID = 0;
        int iIndex = ConfigManager.GetIndex(headers, "id");
        table.Remove("headers");
        foreach (var k in table.Keys)
        {
            ArrayList o = table[k] as ArrayList;
            // Rows whose key is not an integer or whose value is not an ArrayList are skipped
            // without a log.
            if(o != null && int.TryParse(k.ToString(), out internalID))
            {
                Add(new EventData(internalID, ConfigManager.GetString(o, iIndex)));
            }
        }

    }

    private void Clear()
    {
        _events.Clear();
        _eventIDs.Clear();
    }
    private void Add(EventData e)
    {
        // A repeated internal id keeps the first row; two different internal ids sharing one
        // string id make _eventIDs.Add throw.
        if(!_events.ContainsKey(e.InternalID))
        {
            _events.Add(e.InternalID, e);
            _eventIDs.Add(e.ID, e.InternalID);
            ConfigManager.inst.AddData(e.InternalID, e);
        }
    }
    public bool Contains(int internalID)
    {
        return _events.ContainsKey(internalID);
    }
    public bool Contains(string ID)
    {
        return _eventIDs.ContainsKey(ID);
    }
    public bool TryGetEvenData(string inID, out EventData outEventData)
    {
        outEventData = null;
        int eventInternalID = 0;
        // The string id is first resolved to its internal id, then looked up; false comes back if
        // either step fails.
        if (_eventIDs.TryGetValue(inID, out eventInternalID))
        {
            return _events.TryGetValue(eventInternalID, out outEventData);
        }
        return false;
    }
    public bool TryGetEvenData(int inInternalID, out EventData outEventData)
    {
        outEventData = null;
        return _events.TryGetValue(inInternalID, out outEventData);
    }
    public EventData this[int internalID]
    {
        get
        {
            return _events.ContainsKey(internalID) ? _events[internalID] : null;
        }
    }
    public EventData this[string ID]
    {
        get
        {
            // Unknown ids give null instead of the KeyNotFoundException a direct dictionary read
            // would throw.
            return _eventIDs.ContainsKey(ID) ? _events[_eventIDs[ID]] : null;
        }
    }
}
