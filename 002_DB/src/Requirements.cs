/*
 * Reads a JSON object of numeric ids to integer values into the requires dictionary.
 * RequireBuildings lazily builds a cached list of only those entries whose id the config address
 * table marks as a building.
 */
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public class Requirements : ICustomParse
{
	private List<RequireValuePair> requireBuildings;
	
	public Dictionary<string,int> requires = new Dictionary<string,int>();
	
    public Requirements()
    {
    }
	
	public void Parse(string content)
	{
		Hashtable dataObject = Utils.Json2Object(content, true) as Hashtable;
		if(dataObject==null)
			return;
		foreach(DictionaryEntry element in dataObject)
		{
			// Non-integer values make int.Parse throw, and a repeated key makes Add throw.
			requires.Add(element.Key.ToString(),int.Parse(element.Value.ToString()));
		}
	}
	
	public List<RequireValuePair> RequireBuildings()
	{
		// Built once; changes to requires after the first call are not reflected.
		if(requireBuildings==null)
		{
			requireBuildings = new List<RequireValuePair>();
			foreach(KeyValuePair<string, int> tmp in requires)
			{
				if(ConfigManager.inst.DB_ConfigAddress.IsBuilding(int.Parse(tmp.Key)))
				{
					requireBuildings.Add(new RequireValuePair(int.Parse(tmp.Key),tmp.Value));
				}
			}
		}
		return requireBuildings;
	}
	
	public class RequireValuePair
	{
		public int internalID;
		public int value;
		
		public RequireValuePair(int internalID,int value)
		{
			this.internalID = internalID;
			this.value = value;
		}
	}
}
