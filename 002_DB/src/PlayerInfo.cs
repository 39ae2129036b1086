/*
 * Player record holding a uid, name, icon URL and level. encode writes these as a comma-separated
 * line, and decodeFromString reads them back in the same order.
 */
using System;



public class PlayerInfo
{
	public const int INVALIED_USER_ID = -1;

	public long uid;
	public string userName;
	public string iconURL;
	public int promitionLevel;
	
	public PlayerInfo ()
	{
		userName = string.Empty;
		iconURL = string.Empty;
		promitionLevel = 0;
	}

	public PlayerInfo(long inUid) 
	{
		uid = inUid;
		userName = string.Format("Player {0}", inUid);
		iconURL = string.Empty;
		promitionLevel = 0;
	}
	
	public override string ToString ()
	{
		return string.Format("[PlayerInfo] uid : {0} ; name : {1} ; iconURL : {2} ; level : {3}", 
			uid.ToString(), userName, iconURL, promitionLevel.ToString());
	}
	
	public string encode() 
	{
		return string.Format("{0},{1},{2},{3}", uid.ToString(), userName, iconURL, promitionLevel);
	} 
	
	public void decodeFromString(string data)
	{
		// Empty fields are kept, so later fields stay in their positions.
		string[] value = data.Split(new char[]{','}, System.StringSplitOptions.None);
		if (value.Length > 0) {
			// TryParse leaves uid at 0 when the field is not a number.
			long.TryParse(value[0], out uid);
		}

		if (value.Length > 1) {
			userName = value[1];
			// For example, "42,,," decodes to uid 42, name "Player 42", an empty icon URL and
			// level 0, since TryParse on an empty field yields 0.
			if (string.IsNullOrEmpty(userName))
				userName = string.Format("Player {0}", uid);
		}

		if (value.Length > 2) {
			iconURL = value[2];
		}
		
		if (value.Length > 3) {
			int.TryParse(value[3], out promitionLevel);
		}
	}

}
