using UnityEngine;

namespace LiftOff.Achievements
{
	/// <summary>
	/// IDs run from 0 in declaration order, so inserting or reordering shifts every later ID. MAX
	/// equals the achievement count, 24.
	/// </summary>
	public enum ACID
	{
		A001_NewHighScore,		// Get a new HIGH SCORE on any play
		A002_GoldStandard,		// Earn your first GOLD MEDAL
		A003_YoureGolden,		// Earn all GOLD MEDALS (the first time)
		A004_HardcoreHero,		// Earn all GOLD MEDALS with WIPEOUT ON
		A005_QuickDraw,			// Hit all TARGETS on any play
		A006_BigPayday,			// Earn 3* bonuses on any play
		A007_Thousandaire,		// Get a score of 1,000 or more on any play
		A008_EndOfTheBeginning,	// Complete the game
		A009_SaveTheVillage,	// Shoot down every TANK
		A010_UltimateBullseye,	// Complete FINAL DESIGN with a Perfect S*
		A011_FashionBug,		// Collect all 5 Bug Buddies
		A012_MrSparkly,			// Collect all 5 Dream Bombs
		A013_SoShapely,			// Collect all 5 Round Pants
		A014_PaintTheSky,		// Complete Grand Marshal Re-Entry with 5* completion
		A015_HighDive,			// Dive from a great height (LAUNCH)
		
		/// <summary>
		/// These count repeats of the A015 dive.
		/// </summary>
		A016_DivingExpert,		// Dive from a great height 8 times (LAUNCH)
		A017_DiveChamp,			// Dive from a great height 15 times (LAUNCH)
		
		A018_MultiShot,			// Hit 5 targets with a single fireworkGOLDSTAR
		A019_2Rings1Jump,		// Fly through 2 RINGS on a single jumpCRACKER
		A020_3RingCircus,		// Fly through 3 RINGS on a single jumpTORNADO

		A021_DoubleTime,		// Earn BT*, BC* and T* on any play
		A022_FriendlyMisfire,	// Hit a Friendly FIREWORK LAUNCHER
		A023_TotallyConsumed,	// Collect every bonus on any play (Bonus Targets and Bonus Collectibles)
		A024_GrandFinale,				// Achieve X number of perfect FINAL DESIGNS

		MAX
	}
}
