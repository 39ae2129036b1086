/*
 * Parses comma-separated "key,path" lines into a lookup held by a lazily created shared instance,
 * and answers icon path queries by key. Each Initialize call first discards all previous entries.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class IconManager
{
    static IconManager m_Instance = null;
    static public IconManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new IconManager();
            }
            return m_Instance;
        }
    }

    Dictionary<string, string> m_IconDict = new Dictionary<string, string>();

    public void Initialize(string text)
    {
        m_IconDict.Clear();
        if (!string.IsNullOrEmpty(text))
        {
            string line = string.Empty;
            using (StringReader reader = new StringReader(text))
            {
                while ((line = reader.ReadLine()) != null)
                {
                    // A line must split into exactly two fields. "sword,Icons/sword" is kept,
                    // while "a,b,c" or a line with no comma is skipped. Fields are not trimmed, so
                    // "a, b" stores " b".
                    string[] info = line.Split(new char[] { ',' });
                    if (info.Length == 2)
                    {
                        string key = info[0];
                        string iconPath = info[1];
                        // When a key repeats, the first line wins.
                        if (!m_IconDict.ContainsKey(key))
                        {
                            m_IconDict.Add(key, iconPath);
                        }
                    }
                }
            }
        }
    }

    public string GetIconPath(string key)
    {
        string iconPath = string.Empty;
        // On a miss, TryGetValue overwrites iconPath with null, so an unknown key yields null
        // rather than the empty string.
        m_IconDict.TryGetValue(key, out iconPath);
        return iconPath;
    }
}
