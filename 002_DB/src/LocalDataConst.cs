/*
 * String constants used as keys: a talent tree index, several setting flags, a notification
 * request code, and show and end times for two activities. Any lookup depends on the string
 * values, not on the member names.
 */
using UnityEngine;

public class LocalDataConst 
{
	public const string talentTreeIndex = "talentTreeIndex";

	public const string SETTING_INIT = "setting_init";

	public const string SETTING_MUSIC_PLAY = "music_play";

	public const string SETTING_SFX_PLAY = "sfx_play";

	public const string SETTING_ENVIRONMENT = "environment";
	
	public const string SETTING_NOFICATION = "setting_nofications";

	public const string NOTIFICATION_REQUEST_CODE = "notification_request_code";

	/// <summary>
	/// 曾经骑士活動显示時刻
	/// </summary>
	public const string ACTIVITY_KNIGHT_SHOW_TIME = "activity_kngith_start_show_time";

	/// <summary>
	/// 曾经骑士活动结束时刻
	/// </summary>
	public const string ACTIVITY_KNIGHT_END_TIME = "activity_kngith_start_end_time";

	/// <summary>
	/// 英国黄金同盟
	/// </summary>
	public const string ACTIVITY_GOLD_SHOW_TIME = "activity_gold_show_time";

	public const string ACTIVITY_GOLD_END_TIME = "activity_gold_end_time";
}
