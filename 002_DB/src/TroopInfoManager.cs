/*
 * Builds a keyed table of TroopInfo from a JSON document and serves lookups through one lazily
 * created instance. Initialize clears and rebuilds the table. GetTroopInfo returns null before
 * that, or for unknown keys.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TroopInfoManager
{
    private TroopInfoManager() { }
    static TroopInfoManager m_Instance = null;
    public static TroopInfoManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new TroopInfoManager();
            }
            return m_Instance;
        }
    }

    Dictionary<string, TroopInfo> m_TroopInfoDict = new Dictionary<string, TroopInfo>();
    public void Initialize(string text)
    {
        m_TroopInfoDict.Clear();
        if (!string.IsNullOrEmpty(text))
        {
            // The parsed root is treated as a Hashtable whose values are row arrays. Its "headers"
            // entry, matched case-insensitively, is skipped.
            Hashtable hashtable = Utils.Json2Object(text, true) as Hashtable;
            IDictionaryEnumerator ide = hashtable.GetEnumerator();
            while (ide.MoveNext())
            {
                string key = ide.Key as string;
                if (key.Equals("headers", System.StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                ArrayList value = ide.Value as ArrayList;
                TroopInfo troopInfo = new TroopInfo();
                // Fields come from fixed column positions: 0 is the key, 41 the name, 17 the icon
                // and 4 the level.
                troopInfo.m_Key = value[0] as string;
                troopInfo.m_Name = value[41] as string;
                troopInfo.m_Icon = value[17] as string;
                troopInfo.m_Level = 0;
                // If column 4 is null or not an integer, TryParse leaves the level at 0.
                int.TryParse(value[4] as string, out troopInfo.m_Level);
                // If several rows share a column-0 key, the row the Hashtable enumerates first is
                // kept.
                if (!m_TroopInfoDict.ContainsKey(troopInfo.m_Key))
                {
                    m_TroopInfoDict.Add(troopInfo.m_Key, troopInfo);
                }
            }
        }
    }

    public TroopInfo GetTroopInfo(string key)
    {
        TroopInfo temp = null;
        m_TroopInfoDict.TryGetValue(key, out temp);
        return temp;
    }
}
