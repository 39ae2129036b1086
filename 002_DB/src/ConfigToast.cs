/*
 * Parses the toast config table through BuildDB and returns a toast row by its string id, or null
 * when none is found.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigToast
{
	private Dictionary<string, ToastData> datas;
	private Dictionary<int, ToastData> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<ToastData, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public ToastData GetData(string id)
	{
		ToastData data = null;
		if (datas != null && id != null)
		{
			datas.TryGetValue(id, out data);
		}
		return data;
	}
}
