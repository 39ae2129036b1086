/*
 * Reads a JSON object of numeric ids to integer amounts into the rewards dictionary. GetRewards
 * lazily builds a cached list of only the entries whose id the config address table marks as an
 * item.
 */
using System.Collections;
using System.Collections.Generic;

public class Reward : ICustomParse
{
	private List<RewardsValuePair> itemRewards;
	
	public Dictionary<string,int> rewards = new Dictionary<string,int>();
	
    public Reward()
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
			rewards.Add(element.Key.ToString(),int.Parse(element.Value.ToString()));
		}
	}

	public List<RewardsValuePair> GetRewards()
	{
		// Built once; rewards added later are not reflected, and non-item ids are skipped.
		if(itemRewards==null)
		{
			itemRewards = new List<RewardsValuePair>();
			foreach(KeyValuePair<string, int> tmp in rewards)
			{
				if(ConfigManager.inst.DB_ConfigAddress.IsItem(int.Parse(tmp.Key)))
				{
					itemRewards.Add(new RewardsValuePair(int.Parse(tmp.Key),tmp.Value));
				}
			}
		}
		return itemRewards;
	}
	
	public class RewardsValuePair
	{
		public int internalID;
		public int value;
		
		public RewardsValuePair(int internalID,int value)
		{
			this.internalID = internalID;
			this.value = value;
		}
	}
}
