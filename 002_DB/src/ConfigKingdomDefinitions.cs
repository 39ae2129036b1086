/*
 * Builds kingdom definitions from a hashtable holding a header list plus rows, keyed by integer
 * internal id, with a second map from string ID to internal id for lookups by name. Each kingdom's
 * display name is localized once during the build from the loc_name_id column, so it keeps the
 * language that was active at that time. Rows are also registered with ConfigManager.inst.AddData.
 */
using System.Collections;
using System.Collections.Generic;

public class KingdomDefinition
{
	public int internalId;
	public string ID;
	public string Name;
}

public class ConfigKingdomDefinitions
{
	public Dictionary<int, KingdomDefinition> data;
	private Dictionary<string, int> dicByUniqueId;

	public ConfigKingdomDefinitions()
	{
		data = new Dictionary<int, KingdomDefinition>();
		dicByUniqueId = new Dictionary<string, int>();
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
		
		int iIDIdx 	   = ConfigManager.GetIndex(headerList, "id");
		int iLocIDIdx  = ConfigManager.GetIndex(headerList, "loc_name_id");
		result.Remove("headers");
		
		foreach (object k in result.Keys)
		{
			KingdomDefinition t = new KingdomDefinition();
			if (!int.TryParse(k.ToString(), out t.internalId))
				continue;
			
			ArrayList objs = result[k] as ArrayList;
			if (objs == null)
				continue;

			t.ID   = ConfigManager.GetString(objs, iIDIdx);
			t.Name = I2.Loc.ScriptLocalization.Get(ConfigManager.GetString(objs, iLocIDIdx));
			PushData(t);
		}
	}

	public Dictionary<int, KingdomDefinition>.ValueCollection Values
	{
		get
		{
			return data.Values;
		}
	}

	/// <summary>
	/// A row whose internal id is already present is ignored entirely. A new internal id whose
	/// string ID is already taken is still stored, but the string lookup keeps pointing at the
	/// first kingdom that had that ID.
	/// </summary>
	private void PushData(KingdomDefinition kingdom)
	{
		if (!data.ContainsKey(kingdom.internalId))
		{	
			data.Add(kingdom.internalId, kingdom);
			if (!dicByUniqueId.ContainsKey(kingdom.ID))
				dicByUniqueId.Add(kingdom.ID, kingdom.internalId);

			ConfigManager.inst.AddData(kingdom.internalId, kingdom);		
		}
	}

	public void Clear()
	{
		data.Clear();
		dicByUniqueId.Clear();
	}

	public KingdomDefinition GetData(int internalId)
	{
		if (data.ContainsKey(internalId))
			return data[internalId];
			
		return null;
	}
	
	public KingdomDefinition this [int internalId]{
		get{ return GetData(internalId); }
	}

	/// <summary>
	/// Resolves the string ID to an internal id through dicByUniqueId, then reads data. Outside
	/// code reaches it only through the string indexer.
	/// </summary>
	private KingdomDefinition GetData(string ID)
	{
		if (!this.dicByUniqueId.ContainsKey(ID))
			return null;
		
		return data[dicByUniqueId[ID]];
	}

    public KingdomDefinition this[string ID]
    {
        get { return GetData(ID); }
    }
	
	public bool Contains(string ID) {
		return dicByUniqueId.ContainsKey(ID);
	}
}
