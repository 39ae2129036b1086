/*
 * Builds the audio table from a parsed Hashtable and looks rows up by string id; a null id or a
 * table not yet built gives null.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigAudio
{
	private Dictionary<string, AudioData> datas;
	private Dictionary<int, AudioData> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<AudioData, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public AudioData GetData(string id)
	{
		AudioData data = null;
		if (datas != null && id != null)
		{
			datas.TryGetValue(id, out data);
		}
		return data;
	}
}
