using System.Collections;
using System.Collections.Generic;

public class ConfigSignIn
{
	private Dictionary<string, SignInData> datas;
	private Dictionary<int, SignInData> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<SignInData, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	/// <summary>
	/// The row of a 1-based day; null past the last day.
	/// </summary>
	public SignInData GetByTimes(int times)
	{
		foreach (SignInData data in dicByUniqueId.Values)
		{
			if (data.Times == times)
			{
				return data;
			}
		}
		return null;
	}
}
