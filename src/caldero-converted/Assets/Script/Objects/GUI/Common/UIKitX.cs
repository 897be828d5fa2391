/*
 * Holds shared UI constants: a direction enum, a 3×3 anchor grid and per-overlay element indices.
 * Within each overlay group, the indices run from 0, and MAX is one past the last, which makes it
 * usable as a count.
 */
using UnityEngine;

/// <summary>
/// COUNT is 5 and equals the number of values from UNDEFINED through DOWN.
/// </summary>
public enum Direction
{
	UNDEFINED,
	LEFT,
	RIGHT,
	UP,
	DOWN,

	COUNT,

	/// <summary>
	/// NONE is another name for UNDEFINED (0).
	/// </summary>
	NONE = UNDEFINED,
}

public static class UIKitX
{
	// Anchor
	public static class Anchor
	{
		/// <summary>
		/// The anchors form a 3×3 grid with index = row × 3 + column, so BOTTOMRIGHT is 2 × 3 + 2 =
		/// 8.
		/// </summary>
		public const int TOPLEFT = 0;
		public const int TOP = 1;
		public const int TOPRIGHT = 2;

		public const int LEFT = 3;
		public const int CENTER = 4;
		public const int RIGHT = 5;

		public const int BOTTOMLEFT = 6;
		public const int BOTTOM = 7;
		public const int BOTTOMRIGHT = 8;
	}
	
	// Overlay
	public static class Overlay
	{
		// Gameplay
		public static class Gameplay
		{
			/// <summary>
			/// Gameplay overlay elements 0 to 3, with MAX = 4.
			/// </summary>
			public const int CUTSCENE = 0;
			public const int RESULTS = 1;
			public const int TOTAL_2_ROWS = 2;
			public const int TOTAL_3_ROWS = 3;
			public const int MAX = 4;
		}
		
		// Global
		public static class Global
		{
			public const int HEADER = 0;
			public const int LOADING = 1;
			public const int POPUP_TYPE1_SMALL_HEADER = 2;
			public const int POPUP_TYPE1_LARGE_HEADER = 3;
			public const int POPUP_TYPE1_INFO_BLOCK = 4;
			public const int POPUP_TYPE2_LARGE_HEADER = 5;
			public const int POPUP_TYPE2_INFO_BLOCK = 6;
			public const int POPUP_TYPE3_LARGE_HEADER = 7;
			public const int POPUP_TYPE3_FOOTER = 8;
			public const int CUTSCENE_LOWER = 9;

			/// <summary>
			/// MAX is 10 for the ten global elements, HEADER through CUTSCENE_LOWER.
			/// </summary>
			public const int MAX = 10;

			/// <summary>
			/// The popup range is inclusive at both ends, covering indices 2 to 8, seven elements.
			/// </summary>
			public const int POPUP_START = POPUP_TYPE1_SMALL_HEADER;
			public const int POPUP_END = POPUP_TYPE3_FOOTER;
		}

		// Overlay Indices
		public static class Indices
		{
			/// <summary>
			/// One index per overlay group, GLOBAL 0 through CONTROLS 5.
			/// </summary>
			public const int GLOBAL = 0;
			public const int OPTIONS = 1;
			public const int SHOP = 2;
			public const int GAMEPLAY = 3;
			public const int SOCIAL = 4;
			public const int CONTROLS = 5;

			public const int MAX = 6;
		}
		
		// Option
		public static class Options
		{
			/// <summary>
			/// Option elements 0 to 10, so MAX is 11.
			/// </summary>
			public const int SFX = 0;
			public const int MUSIC = 1;
			public const int SFX_INGAME = 2;
			public const int MUSIC_INGAME = 3;
			public const int CONTROLS_TITLE = 4;
			public const int CONTROLS_INGAME = 5;
			public const int CREDITS = 6;
			public const int DATA_WIPE_SMALL_HEADER = 7;
			public const int DATA_WIPE_LARGE_HEADER = 8;
			public const int DATA_WIPE_INFO_LINE = 9;
			public const int DATA_WIPE_INFO_BLOCK = 10;

			public const int MAX = 11;
			/// <summary>
			/// The data-wipe popup covers indices 7 to 10 inclusive.
			/// </summary>
			public const int POPUP_START = DATA_WIPE_SMALL_HEADER;
			public const int POPUP_END = DATA_WIPE_INFO_BLOCK;
		}
		
		// Shop
		public static class Shop
		{
			/// <summary>
			/// Tabs 0 to 7 follow the same order as the SHOP_TYPE values.
			/// </summary>
			public const int PARTICLES_TAB = 0;
			public const int BURST_EFFECTS_TAB = 1;
			public const int COLORS_TAB = 2;
			
			public const int HEAD_TAB = 3;
			public const int FACE_TAB = 4;
			public const int UPPER_TAB = 5;
			public const int SHIRT_TAB = 6;
			public const int LOWER_TAB = 7;

			//PACK
			public const int BUNDLE_1 = 8;
			public const int BUNDLE_2 = 9;
			public const int BUNDLE_3 = 10;
			public const int BUNDLE_4 = 11;

			/// <summary>
			/// BUY comes after the four bundles and MAX is 13.
			/// </summary>
			public const int BUY = 12;
			public const int MAX = 13;
		}
		
		// Social
		public static class Social
		{
			/// <summary>
			/// FB_ACHIEVEMENTS_TAB and FB_HIGHSCORES_TAB have the same values as SOCIAL_FACEBOOK.
			/// </summary>
			public const int FB_ACHIEVEMENTS_TAB = 0;
			public const int FB_HIGHSCORES_TAB = 1;
			public const int POST = 2;
			public const int TWEET = 3;
			public const int PREVIEW = 4;
			public const int TITLE = 5;
			public const int DESCRIPTION = 6;
			public const int SCORE = 7;
			public const int MAX = 8;
		}
	}

}
