/*
 * Builds the requirement table from a parsed config Hashtable and lists the rows of one round.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigActivityRequirement
{
	private Dictionary<string, ActivityRequirementInfo> datas;
	private Dictionary<int, ActivityRequirementInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<ActivityRequirementInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public List<ActivityRequirementInfo> GetCurrentRequirementInfo(int activitySubId)
	{
		List<ActivityRequirementInfo> list = new List<ActivityRequirementInfo>();
		// Scans every row into a new list, so an unknown id gives an empty list; BuildDB must have
		// run first, because the map is read without a null check.
		foreach (ActivityRequirementInfo info in dicByUniqueId.Values)
		{
			if (info.ActivitySubID == activitySubId)
			{
				list.Add(info);
			}
		}
		return list;
	}
}
