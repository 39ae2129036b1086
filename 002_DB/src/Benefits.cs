/*
 * Turns a JSON object of benefit ids to float values into the benefits dictionary.
 * GetBenefitsPairs then builds a cached list of the entries whose numeric id the config address
 * table marks as a benefit. Each pair looks up its property definition and format. Build
 * deserializes through JsonFx's JsonReader instead of Parse.
 */
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public class Benefits : ICustomParse
{
	private List<BenefitValuePair> benefitsPairs;
	
	public Dictionary<string,float> benefits = new Dictionary<string, float>();
	
    public Benefits()
    {
    }
	
	public void Parse(string content)
	{
		Hashtable dataObject = Utils.Json2Object(content, true) as Hashtable;
		if(dataObject==null)
			return;
		foreach(DictionaryEntry element in dataObject)
		{
			// Dictionary.Add throws if the same key is parsed twice, and float.Parse throws on a
			// non-numeric value.
			benefits.Add(element.Key.ToString(),float.Parse(element.Value.ToString()));
		}
	}

	public static Benefits Build(string content)
    {
		return JsonReader.Deserialize<Benefits>(content);
    }
	
	public List<BenefitValuePair> GetBenefitsPairs()
	{
		// The list is built on the first call only, so entries added to benefits afterwards never
		// appear in it.
		if(benefitsPairs==null)
		{
			benefitsPairs = new List<BenefitValuePair>();
			foreach(KeyValuePair<string, float> tmp in benefits)
			{
				// int.Parse throws if a key is not numeric. Keys that are not benefit ids are
				// silently skipped.
				if(ConfigManager.inst.DB_ConfigAddress.IsBenefit( int.Parse(tmp.Key) ))
				{
					benefitsPairs.Add(new BenefitValuePair(int.Parse(tmp.Key),tmp.Value));
				}
			}
		}
		return benefitsPairs;
	}
	
	public class BenefitValuePair
	{
		public int internalID;
		public float value;
		public PropertyDefinition.FormatType type;

		public PropertyDefinition propertyDefinition;

		public BenefitValuePair(int internalID,float value)
		{
			this.internalID = internalID;
			this.value = value;
			this.propertyDefinition = ConfigManager.inst.DB_Properties[internalID];
			// When no definition is found, type keeps the enum's default value.
			if (this.propertyDefinition != null)
			{
				this.type = this.propertyDefinition.Format;
			}
		}
	}
}
