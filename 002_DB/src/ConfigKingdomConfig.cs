/*
 * Builds a table of kingdom settings from a hashtable whose "headers" entry lists the column names
 * and whose other entries are rows. Each setting holds a string id and an integer value and is
 * keyed by internal id. Rows are stored locally and also handed to ConfigManager.inst.AddData.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class KingdomConfigInfo
{
	public int internalId;
	public string String;
	public int Value;
}

public class ConfigKingdomConfig
{
	public Dictionary<int, KingdomConfigInfo> datas;

	public ConfigKingdomConfig()
	{
		datas = new Dictionary<int, KingdomConfigInfo>();
	}
	
	public void BuildDB(object res)
	{	
		Hashtable result = res as Hashtable;
		if (result == null)
		{
			D.error("The Config({0}) load error ; res is not a hashtable or not exsit", this.GetType());
			return;
		}

		ArrayList headerList = result["headers"] as ArrayList;
		if (headerList == null)
		{
			D.error("The Config({0}) load error ; headers is not a hashtable or not exsit", this.GetType());
			return;
		}
		
		// Column positions are looked up by name in the header list rather than fixed, so the
		// columns can appear in any order in the source.
		int iID 	   = ConfigManager.GetIndex(headerList, "id");
		int iValue	   = ConfigManager.GetIndex(headerList, "value");
		// Removing the header entry keeps the loop to data rows only; this also changes the table
		// the caller passed in.
		result.Remove("headers");

		foreach (object k in result.Keys)
		{
			KingdomConfigInfo t = new KingdomConfigInfo();
			if (!int.TryParse(k.ToString(), out t.internalId))
				continue;

			ArrayList data = result[k] as ArrayList;
			if (data == null)
				continue;
			
			t.String		= ConfigManager.GetString(data, iID);
			t.Value			= ConfigManager.GetInt(data, iValue);

			PushData(t.internalId, t);
		}
	}

	public Dictionary<int, KingdomConfigInfo>.ValueCollection Values
	{
		get
		{
			return datas.Values;
		}
	}

	/// <summary>
	/// The first row seen for an internal id wins; later duplicates are neither stored nor
	/// forwarded to ConfigManager.
	/// </summary>
	private void PushData(int internalId, KingdomConfigInfo data)
	{
		if (!datas.ContainsKey(internalId))
		{
			datas.Add(internalId, data);
			ConfigManager.inst.AddData(internalId, data);
		}
	}

	public void Clear()
	{
		datas.Clear();
	}

	public KingdomConfigInfo GetData(int internalId)
	{
		if (datas.ContainsKey(internalId))
			return datas[internalId];
			
		return null;
	}
}
