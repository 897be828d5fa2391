/*
 * Finale hit outcomes; NONE shares ALIVE's value of 0.
 */
using UnityEngine;

namespace LiftOff.Defs
{
	public enum FinaleState
	{
		ALIVE = 0,
		HIT_BULLSEYE,
		HIT_BULLSEYE_2X,
		HIT_PETAL,
		HIT_PETAL_2X,

		NONE = ALIVE
	}
}
