/*
 * Level win conditions and stage progress; WIN_CONDITION_NORMAL equals TARGETS (0).
 */
using LiftOff.Defs;

namespace LiftOff.Defs
{
	public enum WinCondition
	{
		WIN_CONDITION_TARGETS = 0,
		WIN_CONDITION_FINALE,
		WIN_CONDITION_RINGS,
		WIN_CONDITION_ENEMIES,
		WIN_CONDITION_CLOSED_TARGETS,
		WIN_CONDITION_GRAND_MARSHAL,

		WIN_CONDITION_NORMAL = WIN_CONDITION_TARGETS
	}	

	public enum StageStatus
	{
		/// <summary>
		/// Values ascend from TOPSECRET (-1) to GOLD (5), so ranks compare numerically.
		/// </summary>
		TOPSECRET = -1,
		SECRET = 0,		// Hidden level
		LOCKED,			// Not unlocked
		UNLOCKED,		// Playable
		BRONZE,			// Bronze
		SILVER,			// Silver
		GOLD,			// Gold
	}
}
