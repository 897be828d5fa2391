/*
 * Enums naming social categories, networks, modes, board types and tabs.
 */
using UnityEngine;
using LiftOff.Defs;

namespace LiftOff.Social
{
	public enum SocialCategory
	{
		ACHIEVEMENT,
		HIGHSCORE
	}

	public enum SocialType
	{
		SOCIAL_FACEBOOK,
		SOCIAL_TWITTER
	}

	public enum SOCIAL_MODE
	{
		SELECT = 0,
		DESELECT,
		PURCHASE
	}
	
	/// <summary>
	/// Both networks' boards share one range here, so MAX is 4.
	/// </summary>
	public enum SOCIAL_TYPE
	{
		FB_Achievements,
		FB_HighScores,

		TW_Achievements,
		TW_HighScores,

		MAX
	}

	/// <summary>
	/// The per-network board enums restart at 0, so their MAX is 2.
	/// </summary>
	public enum SOCIAL_FACEBOOK
	{
		FB_ACHIEVEMENTS = 0,
		FB_HIGHSCORES = 1,

		MAX
	}
	
	public enum SOCIAL_TWITTER
	{
		TW_ACHIEVEMENTS = 0,
		TW_HIGHSCORES = 1,

		MAX
	}
	
	public enum SOCIAL_TAB
	{
		FACEBOOK = 0,
		TWITTER,
		SOCIALMENU,
	}
}
