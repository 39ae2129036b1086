/*
 * Parses a JSON object that maps internal ids to integer values into a list of records, one per
 * key. Each call clears the previous list; input that does not parse to a Hashtable leaves it
 * empty, and a non-integer key or value throws.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitGroup : ICustomParse
{
    public class UnitRecord
    {
        public int internalId;
        public int value;
    }

    private List<UnitRecord> m_UnitRecordList = new List<UnitRecord>();
    public void Parse(string content)
    {
        m_UnitRecordList.Clear();
        Hashtable dictionary = Utils.Json2Object(content, true) as Hashtable;
        if (dictionary == null)
        {
            return;
        }
        foreach (DictionaryEntry kv in dictionary)
        {
            UnitRecord record = new UnitRecord();
            record.internalId = int.Parse(kv.Key.ToString());
            record.value = int.Parse(kv.Value.ToString());
            m_UnitRecordList.Add(record);
        }
    }
    public List<UnitRecord> GetUnitList()
    {
        return m_UnitRecordList;
    }
}
