/*
 * Names the string keys used in place of literals, such as the PlayerPrefs keys the ad manager
 * checks before offering a rewarded video. Each key is a public static field that is not readonly,
 * so any code can reassign it at runtime.
 */
using UnityEngine;

public class ConstantKey
{
    /// <summary>
    /// Code looks up the string value, not the field name, so renaming a field is harmless but
    /// editing its text points callers at a different entry.
    /// </summary>
    public static string HIGH_SCORE = "HIGH_SCORE";
    public static string FIRST_OPEN = "FIRST_OPEN";
	public static string PASSED_TUT = "PASSED_TUT";
	public static string CURRENT_SCORE = "CURRENT_SCORE";
	public static string CURRENT_GAME_GRID = "CURRENT_GAME_GRID";
	public static string CURRENT_BOTTOM_BLOCK = "CURRENT_BOTTOM_BLOCK";
	public static string CURRENT_USED_BOTTOM_BLOCK = "CURRENT_USED_BOTTOM_BLOCK";
	public static string SOUND_STATUS = "SOUND_STATUS";
	public static string MUSIC_STATUS = "MUSIC_STATUS";
	public static string TUTORIAL_01_PASSED = "TUTORIAL_01_PASSED";
	public static string TUTORIAL_02_PASSED = "TUTORIAL_02_PASSED";
	public static string TUTORIAL_03_PASSED = "TUTORIAL_03_PASSED";
	public static string TUTORIAL_01_DATA = "TUTORIAL_01_DATA";
	public static string TUTORIAL_02_DATA = "TUTORIAL_02_DATA";
	public static string TUTORIAL_03_DATA = "TUTORIAL_03_DATA";
	public static string CONFIG_RULE_01 = "CONFIG_RULE_01";
	public static string CONFIG_RULE_02 = "CONFIG_RULE_02";
	public static string CONFIG_RULE_03 = "CONFIG_RULE_03";
	public static string ROAD_MAP = "ROAD_MAP";
	public static string BANNER = "BANNER";
	public static string FULLSCREEN = "FULLSCREEN";
	public static string VIDEO_REWARDED_START = "VIDEO_REWARDED_START";
	public static string VIDEO_REWARDED_END = "VIDEO_REWARDED_END";
	public static string INTERVAL_TIME = "INTERVAL_TIME";
	public static string BLOCK_ROTATION = "BLOCK_ROTATION";
	public static string BLOCK_SHOW_INTERVAL = "BLOCK_SHOW_INTERVAL";
	public static string COUNT_BL_ROT = "COUNT_BL_ROT";
	public static string COUNT_BL_DROPPED = "COUNT_BL_DROPPED";
	public static string SHOW_TUT_ROT_TIME = "SHOW_TUT_ROT_TIME";
	public static string APP_URL = "app_url";
	public static string SHARE_SUBJECT = "share_subject";
	public static string SHARE_BODY = "share_body";
	public static string BLOCK_CONFIG = "block_config";
	public static string LOOP_CONFIG = "loop_config";
	/// <summary>
	/// Read with GetInt and a default of 2 as the count that CURRENT_VIDEO_INTERVAL_TIME must reach
	/// before IsVideoRewardLoaded will report a video.
	/// </summary>
	public static string VIDEO_INTERVAL_TIME = "VIDEO_INTERVAL_TIME";
	/// <summary>
	/// ShowVideoReward stores 0 here. With both values at their default of 2, videos are offered
	/// until one plays, and after that the check fails while this value stays below the interval.
	/// </summary>
	public static string CURRENT_VIDEO_INTERVAL_TIME = "CURRENT_VIDEO_INTERVAL_TIME";
	
	public static string RATE_POUP_INTERVAL_TIME = "RATE_POUP_INTERVAL_TIME";
    public static string high_score_Analystic = "high_score";
    public static string time_play_Analystic = "time_play";
    public static string score_Analystic = "score";
    public static string spawn_num_Analystic = "spawn_num";
    public static string user_rated = "USER_RATED";
    public static string num_play_Analystic = "num_play";
}
