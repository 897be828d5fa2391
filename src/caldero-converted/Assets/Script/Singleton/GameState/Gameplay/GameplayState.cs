/*
 * Gameplay enums for play phases, enemy behavior, color ranks and floor hazards.
 */
using UnityEngine;

namespace LiftOff.Defs
{
	public enum InGameState
	{
		PREGAMECUTSCENE = 0,
		COUNTDOWN,
		INGAME,
		SECONDCHANCE,
		FAILED,
		COMPLETED,
		FAILCUTSCENE,
		WINCUTSCENE,
		RESULTS_POST_INIT,
		RESULTS_LOOP,
		INIT,
		PAUSE,
		READY,

		/// <summary>
		/// The aliases reuse phase values; for example, PLAYING and NORMAL both equal INGAME (2).
		/// </summary>
		WELCOME = COUNTDOWN,
		PLAYING = INGAME,
		NORMAL = INGAME,
		FINALE_COMPLETE_WIN = COMPLETED,
		CALCULATING_RESULTS = RESULTS_POST_INIT
	}

	public enum EnemyBehaviorState
	{
		Waiting = 0,
		Aiming
	}

	public enum ColorRank
	{
		WHITE = 0,
		YELLOW,
		BLUE,
		RED,
		CHARCOAL
	}

	public enum FloorHazard
	{
		Water_W1 = 0,
		Water_W2,
		Water_W3,
		Clouds,
		DarkClouds,
		/// <summary>
		/// MAX counts the five hazards.
		/// </summary>
		MAX
	}
}
