/*
 * Holds visual effect settings parsed from a config table and offers lookup by internal id.
 * BuildDB passes the table to ConfigParse, which fills two dictionaries of EffectInfo: one keyed
 * by the string ID column and one by internal id. GetEffectInfoByInternalID reads the second
 * dictionary, and Clear empties both. The offset is kept as raw text and becomes a Vector3 only
 * when GetOffSet is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EffectInfo
{
    public int internalId;
    [ConfigAttribute(Name = "id")]
    public string ID;
    [ConfigAttribute(Name = "effecttarget")]
    public string effectTarget;
    [ConfigAttribute(Name = "offset")]
    public string offset;
    [ConfigAttribute(Name = "lookattarget")]
    public int lookatTarget;
    [ConfigAttribute(Name = "duration")]
    public float duration;
    [ConfigAttribute(Name = "speedscale")]
    public float speedScale;
    [ConfigAttribute(Name = "fxname")]
    public string fxName;

    public enum EffectTarget
    {
        SOURCE = 0,
        TARGET = 1,
    }

    public EffectInfo()
    {
    }

    /// <summary>
    /// Splits the comma list and fills x, y and z in order, using 0 for any missing part. Empty
    /// entries are dropped, so "1,,2" yields (1, 2, 0), and float.Parse throws on any part that is
    /// not a number.
    /// </summary>
    public Vector3 GetOffSet()
    {
        string[] offsetString = offset .Split(new string[]{","},System.StringSplitOptions.RemoveEmptyEntries);
        float[] offsetValue = new float[3];
        for (int i = 0; i < 3; i++)
        {
            if (i < offsetString.Length)
            {
                offsetValue[i] = float.Parse(offsetString[i]);
            }
            else
            {
                offsetValue[i] = 0;
            }
        }

        return new Vector3(offsetValue[0], offsetValue[1], offsetValue[2]);
    }
}

public class ConfigEffect {

    private Dictionary<string, EffectInfo> _effectDatas;
    private Dictionary<int, EffectInfo> _internalEffectDatas;
    private ConfigParse parse = new ConfigParse();

	public ConfigEffect() {
	
	}
	
	public void BuildDB(object res)
	{
		Hashtable gdsJsonObject = res as Hashtable;
		if (null == gdsJsonObject)
		{
			D.error("The Config({0}) load error ; res is not a hashtable or not exsit", this.GetType());
			return;
		}
		// Both dictionaries are replaced through the out parameters, and "ID" names the field used
		// as the string key.
		parse.Parse<EffectInfo, string>(gdsJsonObject, "ID", out _effectDatas, out _internalEffectDatas);
    }

    public EffectInfo GetEffectInfoByInternalID(int internalID)
    {
        EffectInfo effectInfo = null;
        _internalEffectDatas.TryGetValue(internalID, out effectInfo);
        return effectInfo;
    }

    public void Clear()
	{
        // The null checks cover a Clear that runs before any successful BuildDB, since only Parse
        // assigns these dictionaries.
        if (_effectDatas != null)
        {
            _effectDatas.Clear();
        }
        if (_internalEffectDatas != null)
        {
            _internalEffectDatas.Clear();
        }
    }
}
