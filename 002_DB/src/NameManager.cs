/*
 * Parses comma-separated "key,name" lines into a lookup held by a lazily created shared instance,
 * and answers name queries by key. Each Initialize call replaces all previous entries.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class NameManager
{

    static NameManager m_Instance = null;
    static public NameManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new NameManager();
            }
            return m_Instance;
        }
    }

    Dictionary<string, string> m_NameDict = new Dictionary<string, string>();

    public void Initialize(string text)
    {
        m_NameDict.Clear();
        if (!string.IsNullOrEmpty(text))
        {
            string line = string.Empty;
            using (StringReader reader = new StringReader(text))
            {
                while ((line = reader.ReadLine()) != null)
                {
                    // A line is kept only if it splits into exactly two fields. Lines with extra
                    // commas or none are ignored, and whitespace is kept as is.
                    string[] info = line.Split(new char[] { ',' });
                    if (info.Length == 2)
                    {
                        string key = info[0];
                        string name = info[1];
                        // When a key repeats, the first line wins.
                        if (!m_NameDict.ContainsKey(key))
                        {
                            m_NameDict.Add(key, name);
                        }
                    }
                }
            }
        }
    }

    public string GetName(string key)
    {
        string name = string.Empty;
        // On a miss, TryGetValue sets name to null, so unknown keys return null.
        m_NameDict.TryGetValue(key, out name);
        return name;
    }

}
