using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The benefit definitions, by internal id or by id ("prop_march_capacity_percent"…); an unknown
/// one gives null.
/// </summary>
public class ConfigProperties
{
	private Dictionary<string, PropertyDefinition> datas;
	private Dictionary<int, PropertyDefinition> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<PropertyDefinition, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public PropertyDefinition this[int internalId]
	{
		get
		{
			PropertyDefinition data = null;
			dicByUniqueId.TryGetValue(internalId, out data);
			return data;
		}
	}

	public PropertyDefinition this[string id]
	{
		get
		{
			PropertyDefinition data = null;
			datas.TryGetValue(id, out data);
			return data;
		}
	}

	public bool Contains(string id)
	{
		return datas.ContainsKey(id);
	}
}
