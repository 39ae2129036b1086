/*
 * Parses the notification config table once through BuildDB and returns rows by string id, giving
 * null before parsing, for a null id or for an unknown id.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigNotifications
{
	private Dictionary<string, NotificationStaticInfo> datas;
	private Dictionary<int, NotificationStaticInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<NotificationStaticInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public NotificationStaticInfo GetData(string id)
	{
		NotificationStaticInfo data = null;
		if (datas != null && id != null)
		{
			datas.TryGetValue(id, out data);
		}
		return data;
	}
}
