using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The research lines, by id or by internal id (Techs).
/// </summary>
public class ConfigTechs
{
	private Dictionary<string, Tech> datas;
	private Dictionary<int, Tech> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<Tech, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public Dictionary<int, Tech> Techs
	{
		get
		{
			return dicByUniqueId;
		}
	}

	public Tech this[string id]
	{
		get
		{
			Tech tech = null;
			datas.TryGetValue(id, out tech);
			return tech;
		}
	}
}
